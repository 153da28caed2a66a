using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZalnoTo.SiLA
{
    /// <summary>
    /// Defines an error handling task including all available alternatives and selected one.
    /// </summary>
    /// <remarks>
    /// The error handling task can be returned by a command call or expected by an error handling callback method.
    /// </remarks>
    [XmlType("ContinuationTask")]
    public class ContinuationTask
    {
        /// <summary>
        /// In case of StatusEvents containing a error handling continuation task, the default continuation task is specified here. 
        /// </summary>
        /// <remarks>In case of a current execution of a device command the continuation task is <b>always</b> in DefaultTask. 
        /// It must not be kept in TaskList! In case of an error handling continuation task, DefaultTask is optional and must 
        /// contain the optionally selectedTask from method response.</remarks>
        public class DefaultTaskT : Task
        {
            /// <summary>
            /// period of time the device will wait for the user to respond before performing the action designated as default
            /// </summary>
            public TimeSpan UserInteractionTimeout { get; set; }

            /// <summary>
            /// defines wether the default error handling is automatically called or has to be called explicitly by SelectedTask in method response
            /// </summary>
            [XmlAttribute]
            public bool AutomaticAfterTimeout { get; set; }

            /// <see cref="SelectedTaskT.Clear"/>
            public override void Clear()
            {
                base.Clear();
                UserInteractionTimeout = new TimeSpan(0);
                AutomaticAfterTimeout = false;
            }
        }

        /// <summary>
        /// A continuation task defines possible error handling alternatives and can be optionally handled by 
        /// a former called method/command via its response object.
        /// </summary>
        public class SelectedTaskT
        {
            /// <summary>
            /// Defines the selected error handling alternative.
            /// </summary>
            /// <remarks>See public static constants in <seealso cref="ContinuationTask"/> class with task type values.</remarks>
            public string TaskType { get; set; }

            /// <summary>
            /// List of vendor specific extensions.
            /// </summary>
            [XmlElement(ElementName = "Extension")]
            public List<string> Extensions
            {
                get { return _extensionList; }
            }
            
            #region setter/getter
            /// <summary>
            /// set all properties to default values
            /// </summary>
            public virtual void Clear()
            {
                TaskType = null;
                Extensions.Clear();
            }
            #endregion
            
            #region members
            // auto-generated
            private readonly List<string> _extensionList = new List<string>();
            #endregion
        }

        /// <summary>
        /// specifies a possible error handling alternative 
        /// <example>
        /// <![CDATA[
        /// <Task>
        ///   <TaskText>Please load a labware into the 10.and_last position of the ALP.</TaskText>
        ///   <TaskType>Continue</TaskType>
        /// </Task>        
        /// ]]>
        /// </example>
        /// </summary>
        public class Task : SelectedTaskT
        {
            /// <summary>
            /// Something that is displayed to the user
            /// </summary>
            public string TaskText { get; set; }

            /// <see cref="SelectedTaskT.Clear"/>
            public override void Clear()
            {
                base.Clear();
                TaskText = null;
            }
        }

        #region members
        // auto -generated
        private readonly List<Task> _taskList = new List<Task>();
        private readonly List<string> _extensionList = new List<string>();
        #endregion 

        #region constructors
        // auto-generated
        public ContinuationTask()
        {
            DefaultTask = new DefaultTaskT();
            SelectedTask = new SelectedTaskT();
        }
        #endregion

        #region properties
        // auto-generated

        /// <summary>
        /// set to default empty value
        /// </summary>
        public void Clear()
        {
            ErrorMessage = null;
            DefaultTask.Clear();
            Tasks.Clear();
            SelectedTask.Clear();
            Extensions.Clear();
        }

        /// <summary>
        /// human readable error message text
        /// </summary>
        /// <remarks>As to be done in other SiLA serialization messages xml namespace will not be used here for serialization, therefore only string.</remarks>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// By default, all displayed continuation alternatives are actuated by the user. 
        /// In this case, the device must simply return from StatusEvent and continue with the task performed before reporting the error. 
        /// In case, the device is waiting for information on how to continue, the device must perform the action designated as default error handling continuation task that may involve the command or tabs in for example 
        /// to GUI to retry the step that caused the error. 
        /// For instance, in the event that a syringe drive does not complete the syringe initialization on installation, the user might want to ignore the error by aborting the process. 
        /// </summary>
        public DefaultTaskT DefaultTask { get; set; }

        /// <summary>
        /// Offered error handling alternatives including the default task and the selected task optionally from method response.
        /// </summary>
        [XmlElement(ElementName = "Task")]
        public List<Task> Tasks
        {
            get { return _taskList; }
        }

        /// <summary>
        /// if a current method is ended with an error and continuation tasks were given in status event, this selected task must be passed to the method
        /// </summary>
        public SelectedTaskT SelectedTask { get; set; }

        /// <summary>
        /// List of vendor specific extensions
        /// </summary>
        [XmlElement(ElementName = "Extension")]
        public List<string> Extensions
        {
            get { return _extensionList; }
        }
        #endregion

        #region public members
        /// <summary>
        /// Abort operation
        /// </summary>
        public static string TaskTypeAbort { get { return "Abort"; } }

        /// <summary>
        /// Ignore error and continue operation
        /// </summary>
        public static string TaskTypeIgnore { get { return "Ignore"; } }

        /// <summary>
        /// Task performed, continue with operation
        /// </summary>
        public static string TaskTypeContinue { get { return "Continue"; } }

        /// <summary>
        /// Use default error handling every time that the particular error occurs
        /// </summary>
        public static string TaskTypeIgnoreEver { get { return "IgnoreEver"; } }

        /// <summary>
        /// Retry current operation, attention: invokes users error handling always!
        /// </summary>
        public static string TaskTypeRepeat { get { return "Repeat"; } }

        /// <summary>
        /// This can only happen, if the status event being processed is the first status event of multiple status events. 
        /// Sometimes there exist status events which should cause the end of an operation even if it could continue successfully. 
        /// For example, if someone implements an aspiration+dispense function in
        /// one command in a LiquidHandler device, ideally the event info should have all the tasks available to continue, in case of a failure. 
        /// But the tasks might not be the same, if both the aspiration and dispense operation fail. 
        /// In such cases, the device sends one status event for a failed aspiration.
        /// If the task selected by the user is Continue, things will proceed ahead with dispensing instead of exiting.
        /// If the task selected is Break, the device will not proceed with dispensing and will end the already initiated command. 
        /// Instead it will send another status event with information for the dispense operation failure, where the above choices could be selected again.
        /// </summary>
        public static string TaskTypeBreak { get { return "Break"; } }

        #endregion

        #region public methods
        /// <summary>
        /// serializes the ContinuationTask
        /// </summary>
        /// <returns>serialized resulting XML string</returns>
        /// <remarks>May be used for serialization of last error event.</remarks>
        public string ToXml()
        {
            // timespans are written as empty elements by the serializer - so insert the value manually
            string userInteractionTimeout = System.Xml.XmlConvert.ToString(DefaultTask.UserInteractionTimeout);
            var xmlizer = new XmlSerializer(GetType());
            StringWriter writer = new StringWriter(new StringBuilder());
            xmlizer.Serialize(writer, this);
            return writer.GetStringBuilder().ToString().Replace("<UserInteractionTimeout />",
                "<UserInteractionTimeout>" + userInteractionTimeout + "</UserInteractionTimeout>");
        }

        /// <summary>
        /// fills ContinuationTaskField with values from response dictionary with value from field "ContinuationTask". 
        /// </summary>
        /// <param name="xmlString">as in response dictionary, defining continuation task XML string representation</param>
        /// <returns>ContinuationTask</returns>
        public static ContinuationTask FromXml(string xmlString)
        {
            ContinuationTask res;

            TimeSpan userInteractionTimeOut = new TimeSpan();
            try
            {
                // ok, now strange deserialization of timespans - so read it manually first
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
                {
                    while (reader.Read())
                    {
                        // only detect start elements
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "UserInteractionTimeout")
                            {
                                // use content for recursion
                                userInteractionTimeOut = System.Xml.XmlConvert.ToTimeSpan(reader.ReadElementContentAsString());
                                break;
                            }
                        }
                    }
                }
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
                {
                    var xt = new XmlSerializer(typeof (ContinuationTask));
                    res = (ContinuationTask) xt.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Invalid continuation task XML string: " + e.Message);
            }

            res.DefaultTask.UserInteractionTimeout = userInteractionTimeOut;

            return res;
        }

        /// <summary>
        /// Indicates whether a known continuation task is attached
        /// </summary>
        /// <param name="taskType">one task type string out of public ContinuationTask.TaskType... constants</param>
        /// <returns></returns>
        public bool ContainsTask(string taskType)
        {
            if (DefaultTask != null && DefaultTask.TaskType == taskType)
            {
                return true;
            }
            if (Tasks.Any(t => t.TaskType == taskType))
            {
                return true;
            }
            return false;
        }
        #endregion

  
    }

}
