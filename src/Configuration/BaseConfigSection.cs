using System;
using System.Configuration;
using System.Web;

namespace ActivityTrackingLog.Configuration
{
    public abstract class BaseConfigSection : ConfigurationSection
    {
        public BaseConfigSection()
        {
        }

        [ConfigurationProperty("enabled", IsRequired = true)]
        public bool Enabled
        {
            // A missing or unparsable value counts as enabled, so only a value that parses as
            // false turns a section off.
            get
            {
                bool enabled = true;
                if (this["enabled"] != null && Boolean.TryParse(this["enabled"].ToString(), out enabled))
                {
                    return enabled;
                }

                return true;
            }
        }

        /// <summary>
        /// Absent settings give defaultVal. Present values that fail format conversion also fall
        /// back to it. A value-type property is never null, so when absent it reads as the
        /// DefaultValue of its ConfigurationProperty attribute instead.
        /// </summary>
        protected T GetConfigValue<T>(string settingName, T defaultVal = default(T))
        {
            if (this[settingName] != null)
            {
                return Utils.TypeExtentions.Convert<T>(this[settingName].ToString(), defaultVal);
            }

            return defaultVal;
        }

        public override string ToString()
        {
            return string.Format("Enabled: {0}",Enabled.ToString());
        }
    }
}
