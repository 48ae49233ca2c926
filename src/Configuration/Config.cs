/*
 * Loads the five activityTrackingLog configuration sections once, when the type is first used, and
 * caches them by tag name. Each property casts its cached entry back to its concrete section type.
 * A section that is missing from the file, or that is of another type, comes back as null.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ActivityTrackingLog.Configuration.ConfigSections;

namespace ActivityTrackingLog.Configuration
{
	static class Config
	{
		static readonly Dictionary<string, BaseConfigSection> _sections;

		public static LogConfigSection Log { get { return _sections["log"] as LogConfigSection; } }

		public static StorageConfigSection Storage { get { return _sections["storage"] as StorageConfigSection; } }

		public static ClientAccessConfigSection ClientSideAccess { get { return _sections["clientSideAccess"] as ClientAccessConfigSection; } }

		public static ApiConfigSection Api { get { return _sections["api"] as ApiConfigSection; } }

		public static UiConfigSection Ui { get { return _sections["ui"] as UiConfigSection; } }

		static Config()
		{
			_sections = new Dictionary<string, BaseConfigSection>()
			{
				{"log", null},
				{"storage", null},
                {"clientSideAccess", null},
				{"api", null},
				{"ui", null},
			};

			// The keys are copied first because setting a dictionary value while enumerating its
			// Keys collection throws.
			_sections.Keys.ToList().ForEach(tagName =>
			{
				_sections[tagName] = ReadConfigSection("activityTrackingLog/" + tagName);
			});
		}

		/// <summary>
		/// The "as" cast turns a section of the wrong type into null instead of throwing.
		/// </summary>
		static BaseConfigSection ReadConfigSection(string path)
		{
			return (ConfigurationManager.GetSection(path) as BaseConfigSection);
		}
	}
}
