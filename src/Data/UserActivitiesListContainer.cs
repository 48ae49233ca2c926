/*
 * Pairs a sequence of activity items with a total record count.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Collections.Generic;
using ActivityTrackingLog.Configuration;

namespace ActivityTrackingLog.Data
{
    internal class UserActivitiesListContainer
    {
        public int TotalRecords { get; set; }
        public IEnumerable<ActivityItem> List { get; set; }
    }
}
