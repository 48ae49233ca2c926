/*
 * Holds one report column's name and sort state, which starts unsorted; renderers read the
 * direction to build links and may set a default sort on it.
 */
using ActivityTrackingLog.Utils.Enums;

namespace ActivityTrackingLog.Web.Utils
{
    public partial class ColumnData
    {
        public ColumnData()
        {
            this.SortDirection = SortDirectionEnum.None;
        }

        public string Name { get; set; }
        public SortDirectionEnum SortDirection { get; set; }
        public string CustomTransormation { get; set; }
    }
}
