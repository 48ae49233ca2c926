/*
 * Sort direction for a report column; None leaves it unsorted.
 */
namespace ActivityTrackingLog.Utils.Enums
{
    public enum SortDirectionEnum
    {
        None,
        Ascending,
        Descending
    }
}
