using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using PmsEventReceiver;
using Xunit;
using ZalnoTo.lanteTor;

// the shaker's device and the WCF hosts are process-wide resources: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalnoTo.Tests
{
    /// <summary>
    /// An event received by the PMS stand-in.
    /// </summary>
    public class ReceivedEvent
    {
        public string Kind;
        public int Index;
        public int RequestId;
        public SiLAReturnValue ReturnValue;
        public string Data;
    }

    /// <summary>
    /// Hosts the PMS stand-in's event receiver on loopback and keeps the events it receives.
    /// </summary>
    public sealed class EventRecorder : IDisposable
    {
        private readonly List<ReceivedEvent> _events = new List<ReceivedEvent>();
        private readonly ServiceHost _host;

        public string Uri { get; private set; }

        public EventRecorder()
        {
            Uri = SiLATestSupport.FreeUri("EventReceiver");
            var receiver = new EventReceiver();
            receiver.EventReceived += (kind, requestId, returnValue, data) =>
                {
                    lock (_events) _events.Add(new ReceivedEvent { Kind = kind, Index = _events.Count, RequestId = requestId, ReturnValue = returnValue, Data = data });
                };
            _host = receiver.Host(Uri);
        }

        /// <summary>
        /// Waits for an event of the kind for the request, or fails after the timeout.
        /// </summary>
        public ReceivedEvent WaitFor(string kind, int requestId, int timeoutSeconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (DateTime.Now < end)
            {
                lock (_events)
                {
                    ReceivedEvent found = _events.FirstOrDefault(e => e.Kind == kind && e.RequestId == requestId);
                    if (found != null) return found;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException(kind + " for request " + requestId + " did not arrive");
        }

        public void Dispose()
        {
            _host.Close();
        }
    }

    public static class SiLATestSupport
    {
        public const int Accepted = 2, Finished = 3;

        /// <summary>
        /// A loopback URI on a port that is free now.
        /// </summary>
        public static string FreeUri(string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return string.Format("http://127.0.0.1:{0}/{1}", port, path);
        }

        /// <summary>
        /// Hosts the service with the contract as the runner does, and returns a SOAP client of it.
        /// </summary>
        public static T Host<T>(SiLAServiceBase service, string uri, out ServiceHost host)
        {
            service.BaseUri = new Uri(uri);
            host = new ServiceHost(service, new Uri(uri));
            host.AddServiceEndpoint(typeof(T), new BasicHttpBinding { Namespace = "http://sila-standard.org" }, uri);
            host.Open();
            return new ChannelFactory<T>(new BasicHttpBinding(), uri).CreateChannel();
        }

        /// <summary>
        /// Resets the device through the client and waits until the reset has finished.
        /// </summary>
        public static void Reset(ISiLAServiceBase client, EventRecorder events, int requestId, bool simulationMode)
        {
            Assert.Equal(Accepted, client.Reset(requestId, null, "device" + requestId, events.Uri, "PMS", "PT10S", simulationMode).returnCode);
            Assert.Equal(Finished, events.WaitFor("ResponseEvent", requestId).ReturnValue.returnCode);
        }

        public static EState GetState(ISiLAServiceBase client)
        {
            string deviceId, pmsId;
            EState state;
            CommandDescription[] subStates;
            bool locked;
            DateTime time;
            client.GetStatus(1, out deviceId, out state, out subStates, out locked, out pmsId, out time);
            return state;
        }
    }
}
