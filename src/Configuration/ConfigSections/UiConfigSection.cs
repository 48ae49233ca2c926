/*
 * Declares a configuration section type that adds nothing to BaseConfigSection.
 */
namespace ActivityTrackingLog.Configuration.ConfigSections
{
	class UiConfigSection:BaseConfigSection
	{
	}
}
