/*
 * Builds an HTML report by taking a template from a subclass and filling its placeholders with
 * styles, table content, paging links and configuration text. Subclasses supply the template and
 * the body, and they read data through the repository. The sort state held in Columns shapes every
 * generated link. Header cells and page links each hold a URL and a data object that are passed to
 * a client-side reload function. Columns must be set before content is rendered, because the URL
 * builders read it.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using ActivityTrackingLog.Storage;
using ActivityTrackingLog.Web.Utils;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
    internal class BaseRenderer<T> : IViewEngine
    {
        /// <summary>
        /// Taken from Factory when the renderer is built; subclasses query it for report rows.
        /// </summary>
        protected ILogRepository _logRepository;
        private ColumnData[] _columns;

        public string ReportBaseUrl { get; set; }
        public HtmlHelper.ViewTypeEnum ViewType { get; set; }
        public HtmlHelper.ReportTypeEnum ReportType { get; set; }
        public bool EmbedThemeStyles { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string UserId { get; set; }

        public BaseRenderer(HtmlHelper.ViewTypeEnum viewType, HtmlHelper.ReportTypeEnum reportType)
        {
            this._logRepository = Factory.LogRepository;
            this.ViewType = viewType;
            this.ReportType = reportType;
        }

        public ColumnData[] Columns
        {
            get { return this._columns; }
            // Setting the array applies the subclass default sort, but only when no column in it
            // is already sorted.
            set {
                this._columns = value;
                SetDefaultSorting(this._columns);
            }
        }

        public string ColumnsCsv
        {
            // Joins the column names with commas, so ["Name","Count"] gives "Name,Count". The
            // guard is needed because Aggregate throws on an empty sequence.
            get { return this.Columns == null || Columns.Length == 0 ? string.Empty : this.Columns.Select(c => c.Name).Aggregate((current, next) => current + "," + next); }
        }
        

        /// <summary>
        /// The method chain runs left to right, so GetContentBody fills total and
        /// navigationControls before those values are substituted further down. The link
        /// placeholders use the current PageIndex with the page size left stubbed.
        /// </summary>
        public virtual string RenderContent()
        {
            int total = 0;
            string navigationControls = string.Empty;
            return this.GetContentTemplate()
                .Replace("{styles_placeholder}", this.GetStylesBody())
                .Replace("{content_placeholder}", this.GetContentBody(out total, out navigationControls))
                .Replace("{application_name}", Config.Log.ApplicationKey)
                .Replace("{assembly_version}", Build.GetVersion())
                .Replace("{total_records}", total.ToString())
                .Replace("{navigation_controls}", navigationControls)
                .Replace("{page_size}", this.PageSize.ToString())
                .Replace("{page_full_url}", this.GetPageFullUrl(this.PageIndex))
                .Replace("{page_data}", this.GetPageData(this.PageIndex))
                .Replace("{log_config}", Config.Log.ToString())
                .Replace("{storage_config}", Config.Storage.ToString())
                .Replace("{client_access_config}", Config.ClientSideAccess.ToString())
                .Replace("{ui_config}", Config.Ui.ToString())
                .Replace("{api_config}", Config.Api.ToString());
        }

        /// <summary>
        /// Subclasses must override this, because the base version throws.
        /// </summary>
        public virtual string GetContentTemplate()
        {
            throw new System.NotImplementedException();
        }

        public virtual string GetStylesBody()
        {
            return string.Empty;
        }

        /// <summary>
        /// Overrides return the table markup and must also set both out values, which RenderContent
        /// then substitutes.
        /// </summary>
        public virtual string GetContentBody(out int totalRecords, out string navigationControls)
        {
            throw new System.NotImplementedException();
        }


        #region internal utility methods

        /// <summary>
        /// A null key means no default sort, and SetDefaultSorting then does nothing.
        /// </summary>
        protected virtual KeyValuePair<string, SortDirectionEnum> GetDefaultColumnSort()
        {
            return new KeyValuePair<string, SortDirectionEnum>(null, SortDirectionEnum.None);
        }

        private void SetDefaultSorting(ColumnData[] cols)
        {
            if (cols != null)
            {
                var sortedColCnt = cols.Where(c => c.SortDirection != SortDirectionEnum.None).Count();
                var defaultSort = this.GetDefaultColumnSort();

                // All three conditions must hold: no column is sorted yet, the default names a
                // column, and the default has a direction.
                if (sortedColCnt == 0 &&
                    !string.IsNullOrWhiteSpace(defaultSort.Key) &&
                    defaultSort.Value != SortDirectionEnum.None)
                {
                    // The match uses CompareIgnoreCase on the name. The ColumnData object in the
                    // array is changed in place, so whoever holds the array sees the new
                    // direction.
                    var col = cols.Where<ColumnData>(c => c.Name.CompareIgnoreCase(defaultSort.Key)).FirstOrDefault<ColumnData>();
                    if (col != null)
                    {
                        col.SortDirection = defaultSort.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Placeholders {0} to {8} follow the argument order in FormatReportString: base URL,
        /// entity, view, report, page size, page index, columns, ascending and descending columns.
        /// </summary>
        private static readonly string _reportFullUrlTemplate = "{0}?entity={1}&view={2}&report={3}&page_size={4}&page_index={5}&cols={6}&asc_cols={7}&desc_cols={8}";

        /// <summary>
        /// Same fields as the URL template, written as object-literal members; GetPageData wraps
        /// the result in braces.
        /// </summary>
        private static readonly string _reportDataTemplate = "report_base_url: '{0}', 'entity': '{1}', 'view': '{2}', 'report': '{3}', 'page_size': '{4}', 'page_index': '{5}', 'cols': '{6}', 'asc_cols': '{7}', 'desc_cols': '{8}'";

        /// <summary>
        /// Takes a quoted URL and an unquoted data object; callers wrap it in onclick attributes.
        /// </summary>
        private static readonly string _pageReloadFunction = "javascript:return window.reloadReportPage('{0}', {1})";

        /// <summary>
        /// If stubPageSize is true, the literal "page_size_stub" is written in place of PageSize.
        /// Null sort arrays mean "use the current column sort".
        /// </summary>
        protected string GetPageFullUrl(int pageIndex = 0, bool stubPageSize = true, string[] ascCols = null, string[] descCols = null)
        {
            return FormatReportString(BaseRenderer<T>._reportFullUrlTemplate, pageIndex, stubPageSize, ascCols, descCols);
        }

        protected string GetPageData(int pageIndex = 0, bool stubPageSize = true, string[] ascCols = null, string[] descCols = null)
        {
            return "{" + FormatReportString(BaseRenderer<T>._reportDataTemplate, pageIndex, stubPageSize, ascCols, descCols) + "}";
        }

        /// <summary>
        /// Builds a JSON array with one object per row and pairs attribute names with row values by
        /// position. A short row gets empty strings, so names ["a","b"] and row ["1"] give
        /// {"a":"1","b":""}, and extra row values are ignored. Names and values are
        /// JavaScript-string-encoded.
        /// </summary>
        protected string FlatListToJson(string[] attrNames, string[][] flatList)
        {
            var result = new StringBuilder();
            result.Append("[");
            for (int i = 0; i < flatList.Count(); i++)
            {
                var row = flatList[i];
                if (i != 0)
                {
                    result.Append(",");
                }
                result.Append("{");
                for (int j = 0; j < attrNames.Length; j++)
                {
                    var attr = attrNames[j];
                    var val = row.Length > j ? row[j] : string.Empty;
                    if (j != 0)
                    {
                        result.Append(",");
                    }
                    result.Append(string.Format("\"{0}\":\"{1}\"", System.Web.HttpUtility.JavaScriptStringEncode(attr), System.Web.HttpUtility.JavaScriptStringEncode(val)));
                }
                result.Append("}");
            }
            result.Append("]");
            return result.ToString();
        }

        /// <summary>
        /// With null sort arrays, the ascending and descending lists are derived from each column's
        /// SortDirection, which requires Columns to be non-null. Arrays passed in replace that
        /// state entirely, which is how header links ask for a different sort.
        /// </summary>
        private string FormatReportString(string template, int pageIndex, bool stubPageSize, string[] ascCols, string[] descCols)
        {
            var asc_cols = ascCols == null ?
                            GetSortedColumnsCsv(this.Columns.Where(c => c.SortDirection == SortDirectionEnum.Ascending).Select(c => c.Name).ToArray<string>()) :
                            GetSortedColumnsCsv(ascCols);

            var desc_cols = descCols == null ?
                            GetSortedColumnsCsv(this.Columns.Where(c => c.SortDirection == SortDirectionEnum.Descending).Select(c => c.Name).ToArray<string>()) :
                            GetSortedColumnsCsv(descCols);

            return string.Format(template,
                                this.ReportBaseUrl,
                                typeof(T).GetTypeName(),
                                this.ViewType,
                                this.ReportType,
                                stubPageSize ? "page_size_stub" : PageSize.ToString(),
                                pageIndex,
                                this.ColumnsCsv,
                                asc_cols,
                                desc_cols);
        }

        /// <summary>
        /// One header cell per column, in array order. A null Columns makes the List constructor
        /// throw.
        /// </summary>
        protected string BuildTableHeader()
        {
            string thead = string.Empty;
            new List<ColumnData>(this.Columns).ForEach(delegate(ColumnData colData)
            {
                thead += this.GetColumnHeaderLayout(colData);
            });

            return thead;
        }

        /// <summary>
        /// The alt flag is captured by the lambda and flipped per row, so rows alternate: first
        /// plain, second "alt", and so on. ToArray enumerates exactly once, in order, which keeps
        /// that pattern stable. Cell values are HTML-encoded, and each row ends with an empty
        /// last_column cell.
        /// </summary>
        protected string BuildDataTableBody(string[][] plainList)
        {
            bool alt = false;
            var list = plainList.Select(delegate(string[] item)
            {
                string row = string.Format("<tr class=\"{0}\">", alt ? "alt" : "");
                alt = !alt;

                item.ToList<string>().ForEach(delegate(string value)
                {
                    row = row + "<td>" + System.Net.WebUtility.HtmlEncode(value) + "</td>";
                });
                row += "<td class=\"last_column\"></td>";
                return row + "</tr>";
            }).ToArray<string>();

            // Returns an empty string for no rows, because Aggregate would throw on an empty
            // array.
            return list.Length > 0 ? list.Aggregate<string>((current, next) => current + next) : "";
        }

        private string GetSortedColumnsCsv(string[] colNames)
        {
            // Null or empty gives an empty string; ["a","b"] gives "a,b".
            return colNames == null || colNames.Length == 0 ? string.Empty :
                            colNames.Aggregate<string>((current, next) => current + "," + next);
        }

        /// <summary>
        /// Clicking a header asks for the next sort of that column: unsorted or descending becomes
        /// ascending, and ascending becomes descending. The explicit arrays name only this column,
        /// so the link drops any sort on other columns. These links carry the real page size
        /// instead of the stub.
        /// </summary>
        protected string GetColumnHeaderLayout(ColumnData colData)
        {
            var asc_cols = colData.SortDirection == SortDirectionEnum.None || colData.SortDirection == SortDirectionEnum.Descending ? new[] { colData.Name } : new string[] { };
            var desc_cols = colData.SortDirection == SortDirectionEnum.Ascending ? new[] { colData.Name } : new string[] { };

            string colLink = string.Format(_pageReloadFunction,
                                    GetPageFullUrl(this.PageIndex, false, asc_cols, desc_cols),
                                    GetPageData(this.PageIndex, false, asc_cols, desc_cols));

            string sortIndicator = colData.SortDirection == SortDirectionEnum.Ascending ? "(&uarr;)" :
                                  (colData.SortDirection == SortDirectionEnum.Descending ? "(&darr;)" :
                                   "");
            return string.Format("<th class=\"sortable\" onclick=\"{0}\">{1}{2}</th>", colLink, colData.Name, sortIndicator);
        }
        
        /// <summary>
        /// Returns no controls when pageSize is zero or negative. With up to 15 pages, every page
        /// is listed, so 95 records at 10 per page give links 1 to 10. Beyond that, the list is the
        /// first five pages, a window around the current page and the last five pages, with "..."
        /// marking skipped ranges.
        /// </summary>
        protected string GetNavigationControlsLayout(int totalRecords, int pageSize, int currentPageIndex)
        {
            if (pageSize <= 0)
            {
                return "";
            }

            const int maxLinksCount = 15;
            // Float division rounded up, so a partly filled last page still counts: 101 records at
            // 10 per page make 11 pages.
            var totalPages = System.Convert.ToInt32(System.Math.Ceiling((float)totalRecords / (float)pageSize));
            var currentPageNr = currentPageIndex + 1;
            var pageLinksList = string.Empty;

            if (totalPages <= maxLinksCount)
            {
                pageLinksList = BuildPageLinks(1, totalPages, currentPageNr);
            }
            else
            {
                pageLinksList = BuildPageLinks(1, 5, currentPageNr);

                if (currentPageNr > 5 || currentPageNr < (totalPages - 5 + 1))
                {
                    //adjacent pages
                    bool needPrevHole = false, needNextHole = false;

                    // These count the pages between the first block and the current page, and
                    // between the current page and the last block, each capped at 2 with a hole
                    // added. For page 10 of 20, 4 is capped to 2 and 5 is capped to 2, which gives
                    // 1-5 ... 8-12 ... 16-20. Near either end a count goes zero or negative and
                    // the window shrinks: page 1 of 20 makes the window loop run from 6 to 3,
                    // which emits nothing, so the output is 1-5 ... 16-20.
                    var prevAdjacentPagesCnt = (currentPageNr - 5 - 1);
                    var nextAdjacentPagesCnt = (totalPages - 5 - currentPageNr);

                    if (prevAdjacentPagesCnt > 2)
                    {
                        prevAdjacentPagesCnt = 2;
                        needPrevHole = true;
                    }

                    if (nextAdjacentPagesCnt > 2)
                    {
                        nextAdjacentPagesCnt = 2;
                        needNextHole = true;
                    }

                    if (needPrevHole)
                    {
                        pageLinksList += "<span class='navigation_hole'>...</span>";
                    }

                    pageLinksList += BuildPageLinks(currentPageNr - prevAdjacentPagesCnt, currentPageNr + nextAdjacentPagesCnt, currentPageNr);

                    if (needNextHole)
                    {
                        pageLinksList += "<span class='navigation_hole'>...</span>";
                    }
                }
                else
                {
                    pageLinksList += "<span class='navigation_hole'>...</span>";
                }

                pageLinksList += BuildPageLinks(totalPages - 5 + 1, totalPages, currentPageNr);
            }

            // Previous and next are clamped so they never leave the page range. On the first page,
            // "previous" points to page 1. On the last page, "next" points to the last page. Max
            // with 1 keeps "next" at page 1 when there are no records.
            var prevPageIdx = currentPageNr <= 1 ? 1 : currentPageNr - 1;
            var nextPageIdx = currentPageNr >= totalPages ? System.Math.Max(totalPages, 1) : currentPageNr + 1;

            return this.FormatLink(prevPageIdx, "&lt;") +
                   pageLinksList +
                   this.FormatLink(nextPageIdx, "&gt;");
        }

        /// <summary>
        /// The range is inclusive; a start past the end yields an empty string.
        /// </summary>
        private string BuildPageLinks(int startPage, int endPage, int currentPageNr)
        {
            var linksList = string.Empty;
            for (var i = startPage; i <= endPage; i++)
            {
                linksList += this.FormatLink(i, i.ToString(), i == currentPageNr);
            }
            return linksList;
        }

        /// <summary>
        /// pageIdx is 1-based and is turned into the 0-based index the URLs use. Template slots {0}
        /// and {1} come from the reload function, {2} is the caption and {3} marks the current
        /// page. Page size is left stubbed.
        /// </summary>
        private string FormatLink(int pageIdx, string caption, bool current = false)
        {
            var linkTempl = "<a class=\"navigation_link {3}\" href=\"#\" onclick=\"" + BaseRenderer<T>._pageReloadFunction + "\">{2}</a>";

            return string.Format(linkTempl,
                                GetPageFullUrl(pageIdx - 1),
                                GetPageData(pageIdx - 1),
                                caption,
                                current ? "current" : "");
        }

        #endregion internal utility methods

    }

}
