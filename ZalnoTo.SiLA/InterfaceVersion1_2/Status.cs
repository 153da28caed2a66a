namespace ZalnoTo.SiLA.InterfaceVersion1_2 {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum Status {
        Startup,
        Standby,
        Initializing,
        Idle,
        Paused,
        InError,
        Busy,
        ErrorHandling,
    }
}
