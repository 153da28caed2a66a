/*
 * One service of a runner configuration file (a list of these, XML-serialized).
 */
namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    public class ConfigurationItem
    {
        /// <summary>
        /// Key of the registered service type.
        /// </summary>
        public string ServiceType { get; set; }

        public string ServiceUri { get; set; }

        public string DeviceId { get; set; }

        public bool Enabled { get; set; }

        public int CommandQueueLength { get; set; }

        public int ParallelCommands { get; set; }
    }
}
