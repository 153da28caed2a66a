/*
 * Stand-in for the PMS (process management system), not part of the device services: its event
 * receiver. It hosts ISiLAEventReceiver on a loopback URI, prints every event it receives and
 * answers Success; it answers an error event with the continuation task whose SelectedTask is the
 * device's default task, else its first task.
 * Start: mono PmsEventReceiver.exe http://127.0.0.1:8090/EventReceiver
 */
using System;
using System.ServiceModel;
using System.Threading;
using ZalnoTo.lanteTor;
using ZalnoTo.SiLA;

namespace PmsEventReceiver
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, Namespace = "http://sila-standard.org")]
    public class EventReceiver : ISiLAEventReceiver
    {
        /// <summary>Raised with each event: its kind, request id, return value and data.</summary>
        public event Action<string, int, SiLAReturnValue, string> EventReceived;

        public SiLAReturnValue DataEvent(int requestId, string dataValue)
        {
            return Answer("DataEvent", requestId, null, dataValue);
        }

        public SiLAReturnValue ErrorEvent(int requestId, SiLAReturnValue returnValue, ref string continuationTask)
        {
            ContinuationTask task = ContinuationTask.FromXml(continuationTask);
            task.SelectedTask.TaskType = !string.IsNullOrEmpty(task.DefaultTask.TaskType) || task.Tasks.Count == 0
                                             ? task.DefaultTask.TaskType
                                             : task.Tasks[0].TaskType;
            continuationTask = task.ToXml();
            return Answer("ErrorEvent", requestId, returnValue, "selected task: " + task.SelectedTask.TaskType);
        }

        public SiLAReturnValue ResponseEvent(int requestId, SiLAReturnValue returnValue, string responseData)
        {
            return Answer("ResponseEvent", requestId, returnValue, responseData);
        }

        public SiLAReturnValue StatusEvent(string deviceId, SiLAReturnValue returnValue, string eventDescription)
        {
            string error;
            var status = SilaTypeFactory.DeSerialize("1.3", "StatusEventDescription", eventDescription, out error)
                         as ZalnoTo.SiLA.InterfaceVersion1_3.StatusEvent;
            string description = status != null
                                     ? string.Format("device {0} state {1} since {2}: {3}", status.DeviceId, status.DeviceState, status.StateChangeTime, status.StatusMessage)
                                     : error;
            return Answer("StatusEvent", 0, returnValue, description);
        }

        private SiLAReturnValue Answer(string kind, int requestId, SiLAReturnValue returnValue, string data)
        {
            Console.WriteLine("{0} request-id {1}: {2}\t{3}", kind, requestId, returnValue == null ? "" : returnValue.Dump(), data);
            if (EventReceived != null) EventReceived(kind, requestId, returnValue, data);
            return new SiLAReturnValue(ReturnCode.Success, 0, ReturnCode.SuccessMsg, new TimeSpan(0));
        }

        /// <summary>Hosts the receiver at the given URI.</summary>
        public ServiceHost Host(string uri)
        {
            var host = new ServiceHost(this, new Uri(uri));
            host.AddServiceEndpoint(typeof(ISiLAEventReceiver), new BasicHttpBinding(), uri);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string uri = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/EventReceiver";
            new EventReceiver().Host(uri);
            Console.WriteLine("Event receiver listening on " + uri);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
