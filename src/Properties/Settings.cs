/*
 * Exposes one application-scoped connection-string setting through a single shared Settings
 * instance. The property's default value applies when configuration does not override it.
 */
using System.Configuration;

namespace ActivityTrackingLog.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that threads reading settings through Default share
        /// one thread-safe object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [SpecialSetting(SpecialSetting.ConnectionString)]
        [DefaultSettingValue("Data Source=(local);Initial Catalog=UMBDEV;Integrated Security=True")]
        public string UMBDEVConnectionString1
        {
            get { return (string)this["UMBDEVConnectionString1"]; }
        }
    }
}
