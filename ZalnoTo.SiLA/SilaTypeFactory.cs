using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZalnoTo.SiLA
{
    /// <summary>
    /// based on SiLA xsd types and messages of FG C & IV set 
    /// </summary>
    public static class SilaTypeFactory
    {
        /// <summary>
        /// supported types of lately approved FG C & IV set
        /// </summary>
        public enum SupportedType
        {
            /// <summary>
            /// StatusEventDescription
            /// </summary>
            StatusEventDescription = 0,
            /// <summary>
            /// ResponseData
            /// </summary>
            ResponseData,
            /// <summary>
            /// ContinuationTask
            /// </summary>
            ContinuationTask
        }

        /// <summary>
        /// create type instance (.NET or serialized)
        /// </summary>
        /// <param name="version">SiLA version</param>
        /// <param name="typeName">type name</param>
        /// <param name="sErr">error on creation</param>
        /// <returns>type instance</returns>
        public static object CreateInstance(string version, string typeName, out string sErr)
        {
            sErr = "";

            switch (typeName.ToLower())
            {
                // case supported type
                case "statuseventdescription":
                    if (version == "1.2")
                        return CreateObject(typeof(InterfaceVersion1_2.StatusEvent), out sErr);
                    else if (version == "1.3")
                        return CreateObject(typeof(InterfaceVersion1_3.StatusEvent), out sErr);
                    else
                    {
                        sErr = string.Format("Unknown version '{0}' of type '{1}'.", version, typeName);
                        return null;
                    }
                case "responsedata":
                    return CreateObject(typeof (ResponseData), out sErr);
                case "continuationtask":
                    return CreateObject(typeof (ContinuationTask), out sErr);
                // default
                default:
                    sErr = string.Format("Type '{0}' not supported.", typeName);
                    return null;
            }
        }

        /// <summary>
        /// deserialize a serialized type instance
        /// </summary>
        /// <param name="version">SiLA version</param>
        /// <param name="typeName">type name</param>
        /// <param name="sXml">serialized string</param>
        /// <param name="sErr">error on creation</param>
        /// <returns>type instance</returns>
        public static object DeSerialize(string version, string typeName, string sXml, out string sErr)
        {
            sErr = "";

            switch (typeName.ToLower())
            {
                // case supported type
                case "statuseventdescription":
                    if (version == "1.2")
                        return DeSerializeObject(typeof(InterfaceVersion1_2.StatusEvent), sXml, out sErr);
                    if (version == "1.3")
                        return DeSerializeObject(typeof(InterfaceVersion1_3.StatusEvent), sXml, out sErr);
                    sErr = string.Format("Unknown version '{0}' of type '{1}'.", version, typeName);
                    return null;
                case "responsedata":
                    return DeSerializeObject(typeof(ResponseData), sXml, out sErr);
                case "continuationtask":
                    return DeSerializeObject(typeof(ContinuationTask), sXml, out sErr);
                // default
                default:
                    sErr = string.Format("Type '{0}' not supported.", typeName);
                    return null;
            }
        }

        /// <summary>
        /// serialize object
        /// </summary>
        /// <param name="obj">object that is to be serialized</param>
        /// <param name="sErr">error on serialization</param>
        /// <returns>serialized object</returns>
        public static string SerializeObject(object obj, out string sErr)
        {
            if (obj == null)
            {
                sErr = "The object to serialize is zero.";
                return "";
            }
            try
            {
                sErr = "";
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                using (StringWriter textWriter = new StringWriter())
                {
                    serializer.Serialize(textWriter, obj);
                    return textWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                sErr = string.Format("There was an error when serializing. Detailed: {0}", ex.Message);
                return "";
            }

        }

        /// <summary>
        /// helper to create object instance
        /// </summary>
        /// <param name="type">object type</param>
        /// <param name="sErr">error on creation</param>
        /// <returns>object instance</returns>
        private static object CreateObject(Type type, out string sErr)
        {
            sErr = "";

            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// helper to deserialize a string based serialized type
        /// </summary>
        /// <param name="type">object type</param>
        /// <param name="sXml">serialized string</param>
        /// <param name="sErr">eroor</param>
        /// <returns>object instance</returns>
        private static object DeSerializeObject(Type type, string sXml, out string sErr)
        {
            sErr = "";

            using (XmlReader reader = XmlReader.Create(new StringReader(sXml)))
            {
                var xt = new XmlSerializer(type);
                object o = null;
                try
                {
                    o = xt.Deserialize(reader);
                }
                catch (InvalidOperationException ex)
                {
                    sErr = string.Format("Incompatibel type. Detailed: {0}", ex.Message);
                    return null;
                }
                if (o != null && type.IsAssignableFrom(o.GetType()))
                    return o;

                sErr = "incompatibel type";
                return null;
            }
        }
    }
}
