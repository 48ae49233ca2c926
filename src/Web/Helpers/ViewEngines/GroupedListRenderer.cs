/*
 * Renders the grouped-list report: columns, sorted by default on Count descending, are drawn from
 * the repository's grouped rows and paged with navigation links. The control renderer embeds the
 * list in a control template. The page variant changes only the template and inherits styles, data
 * and paging.
 */
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
    internal class GroupedListControlRenderer<T> : BaseRenderer<T>
        where T : class
    {
        public GroupedListControlRenderer()
            : this(HtmlHelper.ViewTypeEnum.Control)
        {
        }

        public GroupedListControlRenderer(HtmlHelper.ViewTypeEnum viewType)
            : base(viewType, HtmlHelper.ReportTypeEnum.GroupedList)
        {
        }

        /// <summary>
        /// Used only when the Columns array is set with no sorted column and it contains a column
        /// named "Count"; that column is then sorted descending.
        /// </summary>
        protected override System.Collections.Generic.KeyValuePair<string, SortDirectionEnum> GetDefaultColumnSort()
        {
            return new System.Collections.Generic.KeyValuePair<string, SortDirectionEnum>("Count", SortDirectionEnum.Descending);
        }

        public override string GetContentTemplate()
        {
            return ResourceHelper.GetListControlHtml();
        }

        /// <summary>
        /// Layout styles are always included; theme styles are appended only when EmbedThemeStyles
        /// is set.
        /// </summary>
        public override string GetStylesBody()
        {
            var resultCSS = ResourceHelper.GetListLayoutStyles();
            if (this.EmbedThemeStyles)
            {
                resultCSS += ResourceHelper.GetListThemeStyles();
            }
            return resultCSS;
        }

        public override string GetContentBody(out int totalRecords, out string navigationControls)
        {
            const string templ = "<table class=\"content\"><thead>{0}</thead><tbody>{1}</tbody></table>";

            string thead = this.BuildTableHeader();
            // The extra empty header cell lines up with the trailing last_column cell that
            // BuildDataTableBody adds to every row.
            thead += "<th class=\"last_column\"></th>";

            // The repository fills totalRecords, which then drives the navigation links and the
            // total shown by RenderContent.
            var flatList = this._logRepository.GetGroupedFlatList<T>(UserId, PageIndex, PageSize, Columns, out totalRecords);

            string tbody = this.BuildDataTableBody(flatList);

            navigationControls = GetNavigationControlsLayout(totalRecords, PageSize, PageIndex);

            return string.Format(templ, thead, tbody);
        }
    }

    /// <summary>
    /// Same data, sorting and styles as the control; only the surrounding HTML template differs.
    /// </summary>
    internal class GroupedListPageRenderer<T> : GroupedListControlRenderer<T>
        where T : class
    {
        public GroupedListPageRenderer()
            : base(HtmlHelper.ViewTypeEnum.Page)
        {
        }

        public override string GetContentTemplate()
        {
            return ResourceHelper.GetListPageHtml();
        }
    }

}
