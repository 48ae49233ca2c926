/*
 * Declares a configuration section type that adds no members to BaseConfigSection.
 */
namespace ActivityTrackingLog.Configuration.ConfigSections
{
	class ClientAccessConfigSection:BaseConfigSection
	{
	}
}
