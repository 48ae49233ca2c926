/*
 * Reads the log section: a required application key and five opt-in flags, each false when its
 * attribute is absent, and formats them after the base section's text. SystemEventsLoggingModule
 * reads these flags to choose which pipeline events to subscribe.
 */
using System.Configuration;

namespace ActivityTrackingLog.Configuration.ConfigSections
{
	class LogConfigSection:BaseConfigSection
	{
		/// <summary>
		/// Marked required, so a log section without applicationKey fails to load.
		/// </summary>
		[ConfigurationProperty("applicationKey", IsRequired = true)]
		public string ApplicationKey { get { return GetConfigValue<string>("applicationKey", string.Empty); } }

		/// <summary>
		/// This flag and the two below it take effect in SystemEventsLoggingModule only when
		/// LogSystemEvents is also on.
		/// </summary>
		[ConfigurationProperty("logSessionEvents", IsRequired = false)]
		public bool LogSessionEvents { get { return GetConfigValue<bool>("logSessionEvents", false); } }

		[ConfigurationProperty("logRequestEvents", IsRequired = false)]
		public bool LogRequestEvents { get { return GetConfigValue<bool>("logRequestEvents", false); } }

		[ConfigurationProperty("logAuthEvents", IsRequired = false)]
		public bool LogAuthEvents { get { return GetConfigValue<bool>("logAuthEvents", false); } }

		[ConfigurationProperty("logSystemEvents", IsRequired = false)]
		public bool LogSystemEvents { get { return GetConfigValue<bool>("logSystemEvents", false); } }

		[ConfigurationProperty("logUserAgent", IsRequired = false)]
		public bool LogUserAgent { get { return GetConfigValue<bool>("logUserAgent", false); } }

		public override string ToString()
		{
			return string.Format("{0}, {1}", base.ToString(),string.Format("ApplicationKey: {0}, LogSystemEvents: {1}, LogSessionEvents: {2}, LogRequestEvents: {3}, LogAuthEvents: {4}, LogUserAgent: {5}", ApplicationKey, LogSystemEvents,LogSessionEvents,LogRequestEvents,LogAuthEvents,LogUserAgent));
		}
	}
}
