namespace ZalnoTo.SiLA.AnIML {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    [System.Xml.Serialization.XmlRootAttribute("Action", Namespace="urn:org:astm:animl:schema:core:draft:0.90", IsNullable=false)]
    public enum ActionType {
        
        /// <remarks/>
        created,
        
        /// <remarks/>
        modified,
        
        /// <remarks/>
        converted,
        
        /// <remarks/>
        read,
        
        /// <remarks/>
        signed,
        
        /// <remarks/>
        deleted,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        /// <remarks/>
        Boolean,
        
        /// <remarks/>
        D,
        
        /// <remarks/>
        DateTime,
        
        /// <remarks/>
        EmbeddedXML,
        
        /// <remarks/>
        F,
        
        /// <remarks/>
        I,
        
        /// <remarks/>
        L,
        
        /// <remarks/>
        PNG,
        
        /// <remarks/>
        S,
        
        /// <remarks/>
        SVG,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
    public enum ItemsChoiceType3 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("##any:")]
        Item,
        
        /// <remarks/>
        KeyName,
        
        /// <remarks/>
        KeyValue,
        
        /// <remarks/>
        MgmtData,
        
        /// <remarks/>
        PGPData,
        
        /// <remarks/>
        RetrievalMethod,
        
        /// <remarks/>
        SPKIData,
        
        /// <remarks/>
        X509Data,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum SIUnitNameList {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        m,
        
        /// <remarks/>
        kg,
        
        /// <remarks/>
        s,
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        K,
        
        /// <remarks/>
        mol,
        
        /// <remarks/>
        cd,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum ScopeType {
        
        /// <remarks/>
        element,
        
        /// <remarks/>
        attributes,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum ContainerTypeType {
        
        /// <remarks/>
        simple,
        
        /// <remarks/>
        determinate,
        
        /// <remarks/>
        indeterminate,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("rectangular tray")]
        rectangulartray,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("6 wells")]
        Item6wells,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("24 wells")]
        Item24wells,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("96 wells")]
        Item96wells,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("384 wells")]
        Item384wells,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1536 wells")]
        Item1536wells,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum UserTypeType {
        
        /// <remarks/>
        human,
        
        /// <remarks/>
        device,
        
        /// <remarks/>
        software,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum PlotScaleType {
        
        /// <remarks/>
        linear,
        
        /// <remarks/>
        log,
        
        /// <remarks/>
        ln,
        
        /// <remarks/>
        none,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum SamplePurposeType {
        
        /// <remarks/>
        produced,
        
        /// <remarks/>
        consumed,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:org:astm:animl:schema:core:draft:0.90")]
    public enum DependencyType {
        
        /// <remarks/>
        independent,
        
        /// <remarks/>
        dependent,
    }
}
