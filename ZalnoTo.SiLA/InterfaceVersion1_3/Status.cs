namespace ZalnoTo.SiLA.InterfaceVersion1_3 {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum Status {
        
        /// <remarks/>
        startup,
        
        /// <remarks/>
        resetting,
        
        /// <remarks/>
        standby,
        
        /// <remarks/>
        initializing,
        
        /// <remarks/>
        idle,
        
        /// <remarks/>
        paused,
        
        /// <remarks/>
        inError,
        
        /// <remarks/>
        busy,
        
        /// <remarks/>
        errorHandling,
    }
}
