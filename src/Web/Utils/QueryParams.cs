/*
 * Turns the parameters of a report request into rendering options. The constructor reads entity,
 * view, report type, styles, user, paging and columns. Each missing or unparsable value falls back
 * to its default. HttpRequest's indexer searches the query string, form, cookies and server
 * variables, so all of those sources can set these options.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using ActivityTrackingLog.Web.Helpers;

namespace ActivityTrackingLog.Web.Utils
{
	class QueryParams
	{
		HttpContext _context;

		public HtmlHelper.EntityEnum EntityType { get; set; }

		public HtmlHelper.ViewTypeEnum ViewType { get; set; }

		public HtmlHelper.ReportTypeEnum ReportType { get; set; }

		public bool EmbedStyles { get; set; }

		public string UserId { get; set; }

		public int PageIndex { get; set; }

		public int PageSize { get; set; }

		public ColumnData[] Columns { get; set; }

		public QueryParams(HttpContext context)
		{
			_context = context;
			
			EntityType = ReadQueryParamAsEnum<HtmlHelper.EntityEnum>("entity", HtmlHelper.EntityEnum.ActivityItem);
			ViewType = ReadQueryParamAsEnum<HtmlHelper.ViewTypeEnum>("view", HtmlHelper.ViewTypeEnum.Page);
			ReportType = ReadQueryParamAsEnum<HtmlHelper.ReportTypeEnum>("report", HtmlHelper.ReportTypeEnum.List);
			EmbedStyles = ReadQueryParam<bool>("styles", true);
			UserId = ReadQueryParam<string>("user", string.Empty);
			PageIndex = ReadQueryParam<int>("page_index", 0);
			PageSize = ReadQueryParam<int>("page_size", 20);
			Columns = GetColumns();
		}

		private ColumnData[] GetColumns()
		{
			// cols alone decides which columns appear and in what order. asc_cols and desc_cols
			// only mark a sort direction and add no columns. For example, cols=A,B&desc_cols=B
			// gives A unsorted and B descending.
			string[] columns = ParseColumns(ReadQueryParam<string>("cols", string.Empty));
			string[] ascColumns = ParseColumns(ReadQueryParam<string>("asc_cols", string.Empty));
			string[] descColumns = ParseColumns(ReadQueryParam<string>("desc_cols", string.Empty));

			// Ascending wins when a name appears in both sort lists. Name matching here is
			// case-sensitive, and no property is resolved at this point.
			return columns.Select(c => new ColumnData(c, null, 
				ascColumns.Contains(c) ? SortDirectionEnum.Ascending : (descColumns.Contains(c) ? SortDirectionEnum.Descending : SortDirectionEnum.None), 
				true)).ToArray();
		}

		private string[] ParseColumns(string colsStr)
		{
			if (!string.IsNullOrWhiteSpace(colsStr))
			{
				// Empty parts are kept as empty names, so "A,,B" yields A, an empty string and B.
				var colsArr = colsStr.Split(new char[] { ',' });
				return colsArr.Select(c => c.Trim()).ToArray();
			}
			return new string[] { };
		}

		private T ReadQueryParamAsEnum<T>(string paramName, T defaultValue) where T : struct,IConvertible
		{
			if (!typeof(T).IsEnum) { throw new ArgumentException("T must be an enumerated type"); }
			
			T outVal;
			// Enum.TryParse also accepts numbers, so IsDefined is needed to reject a value such as
			// 7 that names no member. Names are matched ignoring case.
			if (Enum.TryParse<T>(_context.Request[paramName], true, out outVal) && Enum.IsDefined(typeof(T), outVal))
			{
				return outVal;
			}
			return defaultValue;
		}

		protected T ReadQueryParam<T>(string paramName, T defaultVal = default(T))
        {
			// A missing parameter returns defaultVal without any conversion.
			if (_context.Request[paramName] != null)
			{
				return (_context.Request[paramName].ToString()).Convert<T>(defaultVal);
			}
			return defaultVal;
        }
	}
}
