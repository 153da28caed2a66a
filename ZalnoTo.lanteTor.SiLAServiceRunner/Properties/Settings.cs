/*
 * The runner's application settings, read from App.config.
 */
using System;
using System.Configuration;

namespace ZalnoTo.lanteTor.SiLAServiceRunner.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// How long SiLADevice waits for running commands to end before it aborts their threads.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("00:00:05")]
        public TimeSpan ThreadAbortTimeout
        {
            get { return (TimeSpan)this["ThreadAbortTimeout"]; }
        }
    }
}
