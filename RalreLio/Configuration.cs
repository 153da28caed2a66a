namespace RalreLio
{
    /// <summary>
    /// Class for device configuration.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets the name of the port to which the shaker is connected. For example COM3.
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// Gets or sets the default shake speed (in rpm).
        /// </summary>
        public int DefaultShakeSpeed { get; set; }

        /// <summary>
        /// Constructs a new <see cref="Configuration"/> instance.
        /// </summary>
        public Configuration()
        {
            PortName = string.Empty;
            DefaultShakeSpeed = 200;
        }
    }
}
