/*
 * The device description that GetDeviceIdentification returns.
 */
using System.Runtime.Serialization;

namespace ZalnoTo.lanteTor
{
    [DataContract(Namespace = "http://sila-standard.org")]
    public class SiLADeviceIdentification
    {
        /// <summary>
        /// One of the SiLADeviceClass.Id values.
        /// </summary>
        [DataMember(Order = 0)]
        public int SiLADeviceClass { get; set; }

        /// <summary>
        /// The SiLA interface version the device speaks; the framework sends 1.3 status events.
        /// </summary>
        [DataMember(Order = 1)]
        public string SiLAInterfaceVersion { get; set; }

        /// <summary>
        /// Address of the service description, set by SiLAServiceBase.BaseUri.
        /// </summary>
        [DataMember(Order = 2)]
        public string Wsdl { get; set; }

        public SiLADeviceIdentification()
        {
            SiLAInterfaceVersion = "1.3";
        }
    }
}
