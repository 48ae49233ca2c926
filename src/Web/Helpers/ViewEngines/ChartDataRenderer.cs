using System.Linq;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Web.Utils;
using System.Linq.Expressions;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
	class ChartDataRenderer<T>:BaseRenderer<T> where T : class
	{
		public ChartDataRenderer() : base(HtmlHelper.ViewTypeEnum.Data, HtmlHelper.ReportTypeEnum.Chart) 
		{		
		}

		public override string RenderContent()
        {
			int totalCount = 0;
			// The chart data uses the same paged flat list as the list view; RenderChart passes
			// page size 0, which the repository reads as all rows.
			string[][] rows = _logRepository.GetFlatList<T>(UserId, PageIndex, PageSize, Columns, out totalCount);
			return FlatListToJson(Columns.Select(c => c.Name).ToArray(), rows);
        }
	}
}
