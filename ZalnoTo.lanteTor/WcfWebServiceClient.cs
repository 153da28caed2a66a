/*
 * A SOAP 1.1 client over HTTP for a service contract, as SiLADevice uses it to send its events to
 * the event receiver.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

namespace WcfWebserviceClient
{
    public class WcfWebServiceClient<T>
    {
        /// <summary>
        /// The longest timeout an HTTP request takes (Int32.MaxValue milliseconds).
        /// </summary>
        private static readonly TimeSpan MaxRequestTimeout = TimeSpan.FromMilliseconds(int.MaxValue);

        public T Channel { get; private set; }

        /// <param name="endpointAddress">URI of the service.</param>
        /// <param name="customize">Called with the binding, its transport, the address and the factory before the channel is created.</param>
        public WcfWebServiceClient(string endpointAddress, Action<CustomBinding, HttpTransportBindingElement, EndpointAddress, ChannelFactory> customize)
        {
            var transport = new HttpTransportBindingElement();
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8), transport);
            var address = new EndpointAddress(endpointAddress);
            var factory = new ChannelFactory<T>(binding, address);
            if (customize != null) customize(binding, transport, address, factory);

            // HttpWebRequest takes its timeout in Int32 milliseconds, so a longer one (such as
            // TimeSpan.MaxValue) is cut to the longest it can wait.
            if (binding.SendTimeout > MaxRequestTimeout) binding.SendTimeout = MaxRequestTimeout;
            if (binding.ReceiveTimeout > MaxRequestTimeout) binding.ReceiveTimeout = MaxRequestTimeout;

            Channel = factory.CreateChannel();
        }
    }
}
