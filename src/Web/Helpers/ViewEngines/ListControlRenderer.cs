/*
 * Renders the list report. ListControlRenderer fills the list control template with a paged table
 * of T rows from the log repository, sorted by Sequence descending by default, plus layout styles
 * and optional theme styles. ListPageRenderer reuses all of this with the page view type and the
 * page template.
 */
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using System.Collections.Generic;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
    internal class ListControlRenderer<T>: Helpers.ViewEngines.BaseRenderer<T> where T : class
    {
        public ListControlRenderer()
            : base(Helpers.HtmlHelper.ViewTypeEnum.Control, Helpers.HtmlHelper.ReportTypeEnum.List)
        {
        }

        public ListControlRenderer(Helpers.HtmlHelper.ViewTypeEnum viewType)
            : base(viewType, Helpers.HtmlHelper.ReportTypeEnum.List)
        {
        }

        protected override KeyValuePair<string, SortDirectionEnum> GetDefaultColumnSort()
        {
            return new KeyValuePair<string, SortDirectionEnum>("Sequence", SortDirectionEnum.Descending);
        }

        public override string GetContentTemplate()
        {
            return ActivityTrackingLog.Utils.ResourceHelper.GetListControlHtml();
        }

        public override string GetStylesBody()
        {
            var layoutStyles = ActivityTrackingLog.Utils.ResourceHelper.GetListLayoutStyles();
            // Theme styles are appended after the layout styles only when EmbedThemeStyles is set.
            if (!this.EmbedThemeStyles)
            {
                return layoutStyles;
            }

            return layoutStyles + ActivityTrackingLog.Utils.ResourceHelper.GetListThemeStyles();
        }

        public override string GetContentBody(out int totalRecords, out string navigationControls)
        {
            string htmlFormat = "<table class=\"content\"><thead>{0}</thead><tbody>{1}</tbody></table>";

            string headerData = this.BuildTableHeader();
            // An empty header cell is appended after the built columns to head the table's last
            // column.
            headerData += "<th class=\"last_column\"></th>";

            // The repository returns one page of rows as string arrays for the chosen columns and
            // sets totalRecords. That total then drives the navigation controls.
            string[][] flatList = _logRepository.GetFlatList<T>(this.UserId, this.PageIndex, this.PageSize, this.Columns, out totalRecords);
            string body = this.BuildDataTableBody(flatList);

            navigationControls = GetNavigationControlsLayout(totalRecords, this.PageSize, this.PageIndex);

            return string.Format(htmlFormat, headerData, body);
        }
    }

    internal class ListPageRenderer<T> : Helpers.ViewEngines.ListControlRenderer<T>
        where T : class
    {
        /// <summary>
        /// Passes ViewTypeEnum.Page while keeping the List report type.
        /// </summary>
        public ListPageRenderer(): base(Helpers.HtmlHelper.ViewTypeEnum.Page)
        { 
        }

        public override string GetContentTemplate()
        {
            return ActivityTrackingLog.Utils.ResourceHelper.GetListPageHtml();
        }
    }
}
