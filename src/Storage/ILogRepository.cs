/*
 * Storage contract for activity entries. Implementations save one activity and read a page of
 * entities of type T, plain or grouped, as string rows for the requested columns. The total record
 * count comes back through the out parameter.
 */
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Web.Utils;

namespace ActivityTrackingLog.Storage
{
    internal interface ILogRepository
    {
        void Save(ActivityItem userActivity);

        string[][] GetFlatList<T>(string userKey, int pageIndex,
            int pageSize, ColumnData[] cols, out int totalRecords) where T : class;

        string[][] GetGroupedFlatList<T>(string userKey, int pageIndex,
            int pageSize, ColumnData[] cols, out int totalRecords) where T : class;
    }
}
