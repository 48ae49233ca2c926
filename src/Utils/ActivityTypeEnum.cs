/*
 * Tells what produced a logged activity: the system, server code or client script.
 */
namespace ActivityTrackingLog.Utils
{
    public enum ActivityTypeEnum
    {
        System,
        UserServerSide,
        UserClientSide
    }
}
