/*
 * Exposes the api section's localOnly flag, which is true when absent, and appends it to the base
 * section's text.
 */
using System.Configuration;

namespace ActivityTrackingLog.Configuration.ConfigSections
{
	class ApiConfigSection:BaseConfigSection
	{
		[ConfigurationProperty("localOnly", IsRequired = false, DefaultValue = true)]
		public bool LocalOnly { get { return GetConfigValue<bool>("localOnly", true); } }

		public override string ToString()
		{
			return string.Format("{0}, {1}", base.ToString(),string.Format("LocalOnly: {0}", LocalOnly));
		}
	}
}
