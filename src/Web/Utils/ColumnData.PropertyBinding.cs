/*
 * Describes a column that can be bound to a reflected property. The constructor defaults to
 * visible, unsorted and unbound.
 */
using ActivityTrackingLog.Utils.Enums;
using System.Reflection;
using System.Web;

namespace ActivityTrackingLog.Web.Utils
{
    public partial class ColumnData
    {
        public bool Visible { get; set; }
        public PropertyInfo PropertyInfo { get; set; }

        public ColumnData(string name, PropertyInfo prop = null, SortDirectionEnum sortDirection = SortDirectionEnum.None, bool visible = true)
        {
            Name = name;
            SortDirection = sortDirection;
            Visible = visible;
            // PropertyInfo stays null when a column has no backing property.
            PropertyInfo = prop;
        }
    }
}
