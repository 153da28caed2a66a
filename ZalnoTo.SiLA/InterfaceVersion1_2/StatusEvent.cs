namespace ZalnoTo.SiLA.InterfaceVersion1_2 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class StatusEvent {
        
        private string deviceIdField;
        
        private string deviceURIField;
        
        private Status deviceStateField;
        
        private System.DateTime stateChangeTimeField;
        
        private string statusMessageField;
        
        /// <remarks/>
        public string DeviceId {
            get {
                return this.deviceIdField;
            }
            set {
                this.deviceIdField = value;
            }
        }
        
        /// <remarks/>
        public string DeviceURI {
            get {
                return this.deviceURIField;
            }
            set {
                this.deviceURIField = value;
            }
        }
        
        /// <remarks/>
        public Status DeviceState {
            get {
                return this.deviceStateField;
            }
            set {
                this.deviceStateField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StateChangeTime {
            get {
                return this.stateChangeTimeField;
            }
            set {
                this.stateChangeTimeField = value;
            }
        }
        
        /// <remarks/>
        public string StatusMessage {
            get {
                return this.statusMessageField;
            }
            set {
                this.statusMessageField = value;
            }
        }
    }
}
