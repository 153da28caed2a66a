namespace ZalnoTo.SiLA {
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum AllowedType {
        
        /// <remarks/>
        Boolean,
        
        /// <remarks/>
        DateTime,
        
        /// <remarks/>
        Float32,
        
        /// <remarks/>
        Float64,
        
        /// <remarks/>
        Byte,
        
        /// <remarks/>
        Short,
        
        /// <remarks/>
        Int32,
        
        /// <remarks/>
        Int64,
        
        /// <remarks/>
        unsignedByte,
        
        /// <remarks/>
        unsignedShort,
        
        /// <remarks/>
        unsignedInt,
        
        /// <remarks/>
        unsignedLong,
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        Duration,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        Boolean,
        
        /// <remarks/>
        Byte,
        
        /// <remarks/>
        DateTime,
        
        /// <remarks/>
        Duration,
        
        /// <remarks/>
        Float32,
        
        /// <remarks/>
        Float64,
        
        /// <remarks/>
        Int32,
        
        /// <remarks/>
        Int64,
        
        /// <remarks/>
        Short,
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        unsignedByte,
        
        /// <remarks/>
        unsignedInt,
        
        /// <remarks/>
        unsignedLong,
        
        /// <remarks/>
        unsignedShort,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    public class ResponseData {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter", typeof(Parameter), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("ParameterSet", typeof(ParameterSet), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("AnyData", typeof(object), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }


        /// <summary>
        /// returns serialized object
        /// </summary>
        /// <returns></returns>
        /// <remarks>May be used from within e.g. silabridge to forward method response.</remarks>
        public string ToXml()
        {
            var xmlizer = new XmlSerializer(GetType());
            StringWriter writer = new StringWriter(new StringBuilder());
            xmlizer.Serialize(writer, this);
            return writer.GetStringBuilder().ToString();
        }

        /// <summary>
        /// returns serialized object
        /// </summary>
        /// <param name="replaces">serializer adds namespaces, which you may want to get rid of (f.e. method signature validation)</param>
        /// <returns></returns>
        /// <remarks>May be used from within e.g. silabridge to forward method response.</remarks>
        public string ToXml(KeyValuePair<string, string>[] replaces)
        {
            var response = ToXml();

            // remove <AnyData> tag incl. any attributes like xmlns:xsd="bla" and xmlns:xsi="bluh"
            int pos = response.IndexOf("<AnyData");
            if (pos > -1)
            {
                int tagEnd = response.IndexOf(">", pos);
                if (tagEnd > -1)
                {
                    if (response[tagEnd - 1] == '/')
                        tagEnd--;           // keep the slash of a self-closing <AnyData ... />
                    pos += ("<AnyData").Length;
                    response = response.Remove(pos, tagEnd - pos);
                }
            }

            // replace each defined element by string cut at first found element of new string
            foreach (var replaceListItem in replaces)
            {
                response = response.Replace(replaceListItem.Key, "\r\n" + RemoveTag(replaceListItem.Value, "?xml") + "\r\n");
            }
            return response;
        }

        /// <summary>
        /// removes any xml tag that includes given searchToken
        /// </summary>
        /// <param name="source">source string</param>
        /// <param name="searchToken">searchToken to be found</param>
        /// <returns>modified source</returns>
        /// <remarks>any non-valid xml will result in returning the source</remarks>
        public static string RemoveTag(string source, string searchToken)
        {
            // find pos
            var tagPos = source.IndexOf(searchToken);
            if (tagPos == -1)
            {
                return source;
            }

            // start of tag
            var tagStart = source.LastIndexOf("<", tagPos);
            if (tagStart == -1)
            {
                return source;
            }

            // end of tag
            var tagEnd = source.IndexOf(">", tagPos);
            if (tagEnd == -1)
            {
                return source;
            }

            // return result
            return source.Remove(tagStart, tagEnd - tagStart + 1);
        }
    }
}
