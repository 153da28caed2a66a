/*
 * Defines the serializable data shapes the service exchanges: an XML-serialized configuration
 * holding parameter sets, a data-contract call result, and a data-contract snapshot of a queued
 * command. The result and command types have private setters for most members, so their values are
 * set in the constructors or by the serializer.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;


namespace ZalnoTo.lanteTor
{
    public class SiLAConfiguration
    {
        #region Properties
        /// <summary>
        /// XmlElement on a list writes each entry as a repeated ParameterSet element directly under
        /// the parent, with no wrapping list element.
        /// </summary>
        [XmlElement("ParameterSet")]
        public System.Collections.Generic.List<global::ZalnoTo.SiLA.ParameterSet> ParameterSets { get; set; }
        #endregion
    }

    [DataContract(Namespace = "http://sila-standard.org")]
    public class SiLAReturnValue
    {
        #region Properties
        /// <summary>
        /// The Order values fix the element sequence in the serialized contract.
        /// </summary>
        [DataMember(Name = "returnCode", Order = 0)]
        public int returnCode { get; private set; }    
        [DataMember(Name = "message", Order = 1)]
        public string message { get; private set; }    
        [DataMember(Name = "duration", Order = 2)]
        public string duration { get; private set; }    
        [DataMember(Name = "deviceClass", Order = 3)]
        public int deviceClass { get; private set; }    
        #endregion
        #region Constructor / Destructor

        public SiLAReturnValue(int _iCode, int _DeviceClass, string _Message, TimeSpan _Duration)
        {
            returnCode = _iCode;     
            deviceClass = _DeviceClass;     
            message = _Message;
            // The duration is stored in xs:duration text form, so a TimeSpan of 1.5 seconds
            // becomes "PT1.5S".
            duration = XmlConvert.ToString(_Duration);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Builds tab-separated label and value pairs, leaving a trailing tab, such as "Return
        /// code: 0\tMessage: ok\t…".
        /// </summary>
        public string Dump()
        {
            string s = "";
            s += string.Format("{0}: {1}\t", "Return code", returnCode);
            s += string.Format("{0}: {1}\t", "Message", message);
            s += string.Format("{0}: {1}\t", "Duration", duration);
            s += string.Format("{0}: {1}\t", "Device class", deviceClass);
            return s;
        }
        #endregion
    }

    [Serializable]
    [DataContract(Namespace = "http://sila-standard.org")]
    public class CommandDescription
    {
        #region Properties
        [DataMember(Name = "requestId", Order = 0)]
        public int RequestId { get; set; }

        [DataMember(Name = "commandName", Order = 1)]
        public string CommandName { get; private set; }

        [DataMember(Name = "queuePosition", Order = 2)]
        public int QueuePosition { get; set; }

        [DataMember(Name = "startedAt", Order = 3)]
        public DateTime StartedAt { get; private set; }

        [DataMember(Name = "currentState", Order = 4)]
        public ESubState CurrentState { get; private set; }

        [DataMember(Name = "dataWaiting", Order = 5)]
        public int? DataWaiting { get; private set; }
        #endregion
        #region Constructor / Destructor

        public CommandDescription()
        {
            RequestId = -1;
            CommandName = "";
            StartedAt = new DateTime();
            CurrentState = ESubState.None;
            // DataWaiting starts at 0 rather than null.
            DataWaiting = 0;
        }

        /// <summary>
        /// The values are read once at construction, so later changes to the command do not appear
        /// in this description.
        /// </summary>
        public CommandDescription(CommandQueue.Command command)
        {
            RequestId = command.RequestId;
            CommandName = command.Name;
            StartedAt = command.StartTime;
            CurrentState = command.State;
            DataWaiting = command.DataWaiting;
        }
        #endregion
    }
}
