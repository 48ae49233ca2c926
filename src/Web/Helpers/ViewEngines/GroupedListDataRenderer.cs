/*
 * Produces grouped-list data as JSON. It fetches the grouped rows for the current page from the
 * repository and passes them, together with the column names, to FlatListToJson.
 */
using System.Linq;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Web.Utils;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
    internal class GroupedListDataRenderer<T> : BaseRenderer<T> where T : class
    {
        public GroupedListDataRenderer()
            : base(HtmlHelper.ViewTypeEnum.Data, HtmlHelper.ReportTypeEnum.GroupedList) 
        { }

        public override string RenderContent()
        {
            int totalRecords = 0;
            var list = _logRepository.GetGroupedFlatList<T>(UserId, PageIndex, PageSize, Columns, out totalRecords);
            // Names come from every column, in Columns order.
            var attributesArray = Columns.Select((c) => c.Name).ToArray();
            
            return FlatListToJson(attributesArray, list);
        }
    }
}
