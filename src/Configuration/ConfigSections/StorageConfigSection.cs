/*
 * Exposes a storage configuration section's type, connection string, oldest date and record limit
 * on top of the inherited enabled flag. Each value is read through GetConfigValue, which falls
 * back when the attribute is missing or cannot be converted.
 */
using System;
using System.Configuration;
using System.Web;

namespace ActivityTrackingLog.Configuration.ConfigSections
{
    public class StorageConfigSection : BaseConfigSection
    {
        [ConfigurationProperty("type", IsRequired = false)]
        public string Type
        {
            get{
                return GetConfigValue<string>("type", string.Empty);
            }
        }

        [ConfigurationProperty("connectionString", IsRequired = false)]
        public virtual string ConnectionString
        {
            get
            {
                return GetConfigValue<string>("connectionString", string.Empty);
            }
        }

        [ConfigurationProperty("oldestDate", IsRequired = false)]
        public DateTime? OldestDate
        {
            get
            {
                // No default is passed, so DateTime? falls back to null; an absent or unparsable
                // oldestDate then shows as [Not defined] in ToString.
                return GetConfigValue<DateTime?>("oldestDate");
            }
        }

        [ConfigurationProperty("recordsLimit", IsRequired = false)]
        public int? RecordsLimit
        {
            get
            {
                return GetConfigValue<int?>("recordsLimit");
            }
        }

        public override string ToString()
        {
            // The connection string itself is never written out. Only whether it is blank or
            // whitespace shows, as [Not defined] or [Defined].
            return string.Format("{0}, {1}", base.ToString(), string.Format("Type: {0}, ConnectionString: {1}, OldestDate: {2}, RecordsLimit: {3}",
                this.Type
                , string.IsNullOrWhiteSpace(this.ConnectionString) ? "[Not defined]" : "[Defined]"
                , this.OldestDate.HasValue ? this.OldestDate.Value.ToString() : "[Not defined]"
                , this.RecordsLimit.HasValue ? this.RecordsLimit.Value.ToString() : "[Not defined]"
                ));
        }
    }
}
