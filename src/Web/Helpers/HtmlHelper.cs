using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using ActivityTrackingLog.Web.Handlers;
using ActivityTrackingLog.Web.Helpers.ViewEngines;
using ActivityTrackingLog.Web.Utils;
#if NET4
using System.Linq.Expressions;
using System.Web.Configuration;
#endif

namespace ActivityTrackingLog.Web.Helpers
{
	public static class HtmlHelper
	{
		public enum EntityEnum { ActivityItem, UserAgentItem }

		public enum ViewTypeEnum { None, Page, Control, Data }

		public enum ReportTypeEnum { GroupedList, List, Chart }

		public static string RenderList<T>(
			ViewTypeEnum viewType, 
			bool embedThemeStyles,
			int pageIndex = 0,
			int pageSize = 20,
			ColumnData[] columns = null,
			string userId = null) where T : class
		{
			return Render<T>(viewType, ReportTypeEnum.List, embedThemeStyles, pageIndex, pageSize, columns, userId);
		}

		public static string RenderGroupedList<T>(
			ViewTypeEnum viewType, 
			bool embedThemeStyles,
			int pageIndex = 0,
			int pageSize = 20,
			ColumnData[] columns = null,
			string userId = null) where T : class
		{
			return Render<T>(viewType, ReportTypeEnum.GroupedList, embedThemeStyles, pageIndex, pageSize, columns, userId);
		}

		public static string RenderChart<T>(
			ViewTypeEnum viewType,
			bool embedThemeStyles,
			string userId = null) where T : class
		{
			return Render<T>(viewType, ReportTypeEnum.Chart, embedThemeStyles, 0, 0, null, userId);
		}

		public static string Render<T>(
			ViewTypeEnum viewType, 
			ReportTypeEnum reportType, 
			bool embedThemeStyles,
			int pageIndex ,
			int pageSize ,
			ColumnData[] queryListColumns = null,
			string userId = null) where T : class
		{
			IViewEngine viewEngine = GetViewEngine<T>(viewType, reportType);
			if (viewEngine == null)
			{
				return string.Empty;
			}

			viewEngine.ReportBaseUrl = HttpContext.Current != null ? HttpContext.Current.Request.Path : string.Empty;
			viewEngine.EmbedThemeStyles = embedThemeStyles;
			viewEngine.UserId = userId;

			viewEngine.PageIndex = pageIndex;
			viewEngine.PageSize = pageSize;

			ColumnData[] columns = ProcessColumns<T>(queryListColumns);
			viewEngine.Columns = columns;

			return viewEngine.RenderContent();
		}

		/// <summary>
		/// The key that ClientActivitiesHandler expects from this session's page script.
		/// </summary>
		public static string GetSecurityKey()
		{
			return new ClientActivitiesHandler().GetSecurityKey();
		}

		private static IViewEngine GetViewEngine<T>(ViewTypeEnum viewType, ReportTypeEnum reportType) where T : class
		{
			switch (reportType)
			{
				case ReportTypeEnum.List:
					switch (viewType)
					{
						case ViewTypeEnum.Page: return new ListPageRenderer<T>();
						case ViewTypeEnum.Control: return new ListControlRenderer<T>();
						case ViewTypeEnum.Data: return new ListDataRenderer<T>();
						default: break;
					}
					break;

				case ReportTypeEnum.GroupedList:
					switch (viewType)
					{
						case ViewTypeEnum.Page: return new GroupedListPageRenderer<T>();
						case ViewTypeEnum.Control: return new GroupedListControlRenderer<T>();
						case ViewTypeEnum.Data: return new GroupedListDataRenderer<T>();
						default: break;
					}
					break;

				case ReportTypeEnum.Chart:
					switch (viewType)
					{
						case ViewTypeEnum.Page: return new ChartPageRenderer<T>();
						case ViewTypeEnum.Control: return new ChartControlRenderer<T>();
						case ViewTypeEnum.Data: return new ChartDataRenderer<T>();
						default: break;
					}
					break;
				
				default:
					break;
			}
			return null;
		}

		private static ColumnData[] ProcessColumns<EntityType>(ColumnData[] columns)
        {
            Type type = typeof(EntityType);
            var allProps = type.GetProperties().Where(p => p.CanRead).ToList();

            if (columns == null)
            {
                return allProps.Select(p => new ColumnData(p.Name, p, SortDirectionEnum.None, true)).ToArray();
            }
            return columns.Where(c =>
            {
                var pInfo = allProps.Where(p => p.Name.CompareIgnoreCase(c.Name)).FirstOrDefault();
                if (pInfo != null)
                {
                    c.Name = pInfo.Name; //ensure the case is the same as the property name
                    c.PropertyInfo = pInfo;
                }
                else
                {
                    c.PropertyInfo = null;
                }
                return true;
            }).ToArray();
        }
	}
}
