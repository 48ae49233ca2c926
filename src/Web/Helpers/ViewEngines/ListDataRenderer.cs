/*
 * Renders one page of the flat list as JSON. The repository returns the rows for the given user,
 * page and columns, and the column names are passed along with them.
 */
using System.Linq;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Web.Utils;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
	class ListDataRenderer<T>: BaseRenderer<T> where T : class
	{
		public ListDataRenderer() : base(HtmlHelper.ViewTypeEnum.Data, HtmlHelper.ReportTypeEnum.List)
		{
            
        }

		public override string RenderContent()
        {
			int totalCount = 0;
			string[][] rows = _logRepository.GetFlatList<T>(UserId, PageIndex, PageSize, Columns, out totalCount);
			return FlatListToJson(Columns.Select(c => c.Name).ToArray(), rows);
        }
	}
}
