/*
 * Drives the report pipeline end to end. Entries are logged under fresh users, then rendered
 * through HtmlHelper directly or through the UI and API handlers on fake requests. The tests cover
 * page, control and data views, grouping with counts, default and requested sorts, header sort
 * links, paging links, user filtering and the handlers' access checks. Because every test logs as
 * a new user, each one sees only its own rows even though the repository keeps entries from
 * earlier tests.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Utils.Enums;
using ActivityTrackingLog.Web.Handlers;
using ActivityTrackingLog.Web.Helpers;
using ActivityTrackingLog.Web.Utils;
using Xunit;

namespace ActivityTrackingLog.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Logs the activities as a new user of its own, so reports filtered by that user show only
        /// these entries.
        /// </summary>
        static string LogAs(params string[] activities)
        {
            // A GUID in "N" format makes the user name unique, so no other test's entries match
            // the filter.
            string user = "user-" + Guid.NewGuid().ToString("N");
            foreach (string activity in activities)
            {
                // A new request per activity, carrying the user as its principal, so LogActivity
                // records that user.
                new TestRequest("GET", "/page.aspx", user: user);
                Log.LogActivity("Reports", activity);
            }
            return user;
        }

        static string Api(string query, string remoteAddress = "127.0.0.1")
        {
            // The default remote address is local, so the API answers even when LocalOnly is set.
            return new TestRequest("GET", "/api.axd", query, remoteAddress: remoteAddress).Run(new ApiAnalyticsHandler());
        }

        static string[] Activities(string json)
        {
            // Returns the Activity values in the order they appear in the JSON.
            return Regex.Matches(json, "\"Activity\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void ListReport_ShowsTheEntriesAsPageControlAndData()
        {
            string user = LogAs("Open", "Close");
            // Clears the current request so HtmlHelper renders from its arguments alone, with no
            // query string to read.
            HttpContext.Current = null;

            string page = HtmlHelper.RenderList<ActivityItem>(HtmlHelper.ViewTypeEnum.Page, true, userId: user);
            string control = HtmlHelper.RenderList<ActivityItem>(HtmlHelper.ViewTypeEnum.Control, false, userId: user);
            string data = HtmlHelper.RenderList<ActivityItem>(HtmlHelper.ViewTypeEnum.Data, false, userId: user);

            Assert.StartsWith("<!DOCTYPE html>", page);
            Assert.Contains("<td>Close</td>", page);
            Assert.Contains("Total records: 2", control);
            // Only the Page view wraps the control in a full HTML document.
            Assert.DoesNotContain("<html>", control);
            // The data view's row order is not what this test checks, so the values are sorted
            // before comparing.
            Assert.Equal(new[] { "Close", "Open" }, Activities(data).OrderBy(a => a));
        }

        [Fact]
        public void GroupedListReport_CountsTheEntriesOfEachGroup()
        {
            string user = LogAs("Open", "Close", "Open");
            HttpContext.Current = null;

            string data = HtmlHelper.RenderGroupedList<ActivityItem>(HtmlHelper.ViewTypeEnum.Data, false,
                columns: new[] { new ColumnData("activity"), new ColumnData("Count") }, userId: user);

            // The lowercase "activity" column still comes out as "Activity", and Count is a
            // string. Open, counted twice, comes before Close, counted once.
            Assert.Equal("[{\"Activity\":\"Open\",\"Count\":\"2\"},{\"Activity\":\"Close\",\"Count\":\"1\"}]", data);
        }

        [Fact]
        public void ChartReport_FromRenderChart_ShowsEveryRowAsBars()
        {
            string user = LogAs(Enumerable.Range(1, 25).Select(i => "Step" + i).ToArray());
            HttpContext.Current = null;

            string chart = HtmlHelper.RenderChart<ActivityItem>(HtmlHelper.ViewTypeEnum.Control, true, user);

            // All 25 rows appear, although report links elsewhere default to page_size=20.
            Assert.Equal(25, Regex.Matches(chart, "<td>Step\\d+</td>").Count);
            Assert.Contains("class=\"chart_bars\"", chart);
            Assert.Equal("Total records: 25", Regex.Match(chart, "Total records: \\d+").Value);
        }

        [Fact]
        public void UserAgentReport_ListsTheStoredAgents()
        {
            string agent = "ReportAgent/" + Guid.NewGuid();
            new TestRequest("GET", "/page.aspx", userAgent: agent);
            Log.LogActivity("Reports", "Open");

            // page_size=0 lets the new agent show up no matter how many agents earlier tests
            // stored.
            string data = Api("entity=UserAgentItem&view=Data&report=List&page_size=0&cols=AgentString");

            Assert.Contains("{\"AgentString\":\"" + agent + "\"}", data);
        }

        [Fact]
        public void ApiHandler_AnswersTheReportAsJson()
        {
            string user = LogAs("Open");

            var request = new TestRequest("GET", "/api.axd", "view=Data&report=List&cols=Category,Activity&user=" + user);
            string body = request.Run(new ApiAnalyticsHandler());

            Assert.Equal("[{\"Category\":\"Reports\",\"Activity\":\"Open\"}]", body);
            Assert.Equal("application/json", request.Context.Response.ContentType);

            string quoted = LogAs("Say \"hi\" \\ back");
            // The JSON view escapes the quotes and the backslash in the stored activity.
            Assert.Equal("[{\"Activity\":\"Say \\\"hi\\\" \\\\ back\"}]", Api("view=Data&cols=Activity&user=" + quoted));
        }

        [Fact]
        public void DefaultSorts_AreNewestFirstForListsAndLargestCountFirstForGroups()
        {
            string user = LogAs("A", "B", "B", "C");

            // Without report=, the UI handler renders a List; with view=Control, the output holds
            // only the control's markup.
            string list = new TestRequest("GET", "/report.axd", "view=Control&cols=Activity,Sequence&user=" + user).Run(new UiAnalyticsHandler());
            string groups = new TestRequest("GET", "/report.axd", "view=Control&report=GroupedList&cols=Activity,Count&user=" + user).Run(new UiAnalyticsHandler());

            // The list comes back newest first: A, B, B, C were logged, so the rows read C, B, B,
            // A. In the groups, B leads with a count of 2.
            Assert.Equal(new[] { "C", "B", "B", "A" }, Regex.Matches(list, "<td>([A-C])</td>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(new[] { "B", "A", "C" }, Regex.Matches(groups, "<td>([A-C])</td>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void SortColumns_OrderTheRowsAndTheHeaderLinksFlipTheDirection()
        {
            string user = LogAs("B", "C", "A");

            // asc_cols and desc_cols name the sort columns of the data view.
            Assert.Equal(new[] { "A", "B", "C" }, Activities(Api("view=Data&cols=Activity&asc_cols=Activity&user=" + user)));
            Assert.Equal(new[] { "C", "B", "A" }, Activities(Api("view=Data&cols=Activity&desc_cols=Activity&user=" + user)));

            string page = new TestRequest("GET", "/report.axd", "cols=Activity,Category&asc_cols=Activity&user=" + user).Run(new UiAnalyticsHandler());
            // The request gave only cols, asc_cols and user, so the links carry the defaults
            // entity=ActivityItem, view=Page, report=List, page_size=20 and page_index=0, and no
            // user. The sorted Activity header flips to desc_cols=Activity.
            Assert.Contains("reloadReportPage('/report.axd?entity=ActivityItem&view=Page&report=List&page_size=20&page_index=0&cols=Activity,Category&asc_cols=&desc_cols=Activity'", page);
            // An unsorted header link asks for ascending order on its own column and clears the
            // other sort.
            Assert.Contains("reloadReportPage('/report.axd?entity=ActivityItem&view=Page&report=List&page_size=20&page_index=0&cols=Activity,Category&asc_cols=Category&desc_cols='", page);
        }

        [Fact]
        public void Paging_TakesTheRequestedPageAndShortensTheLinksPastFifteenPages()
        {
            string user = LogAs(Enumerable.Range(0, 40).Select(i => "n" + i).ToArray());

            // 40 entries, newest Sequence first: page index 9 of size 2 starts at row 18, and n39
            // minus 18 gives n21, then n20.
            Assert.Equal(new[] { "n21", "n20" }, Activities(Api("view=Data&cols=Activity,Sequence&desc_cols=Sequence&page_size=2&page_index=9&user=" + user)));

            string control = new TestRequest("GET", "/report.axd", "view=Control&cols=Activity&page_size=2&page_index=9&user=" + user).Run(new UiAnalyticsHandler());
            // Builds each link's text, with "*" added for the link marked current.
            string[] links = Regex.Matches(control, "class=\"navigation_link ?(current)?\"[^>]*page_index=(\\d+)&[^>]*>([^<]+)</a>").Cast<Match>()
                .Select(m => m.Groups[3].Value + (m.Groups[1].Success ? "*" : "")).ToArray();
            // 40 rows of 2 make 20 pages, and the current one is page 10. The links keep pages
            // 1–5, 8–12 and 16–20 between the previous and next arrows.
            Assert.Equal(new[] { "&lt;", "1", "2", "3", "4", "5", "8", "9", "10*", "11", "12", "16", "17", "18", "19", "20", "&gt;" }, links);
            // One hole marker for each gap, after page 5 and after page 12.
            Assert.Equal(2, Regex.Matches(control, "<span class='navigation_hole'>").Count);
            // The output carries the literal page_size_stub in place of a size, in a URL with
            // page_index=10.
            Assert.Contains("page_size=page_size_stub&page_index=10&", control);
        }

        [Fact]
        public void UserFilter_ShowsOnlyThatUsersEntries()
        {
            string first = LogAs("Mine");
            LogAs("Theirs");

            Assert.Equal(new[] { "Mine" }, Activities(Api("view=Data&cols=Activity&page_size=0&user=" + first)));
            // Without a user filter, other users' entries are included.
            Assert.Contains("Theirs", Api("view=Data&cols=Activity&page_size=0"));
        }

        [Fact]
        public void AccessChecks_RefuseDisabledUiAndNonLocalApiRequests()
        {
            string user = LogAs("Secret");
            string query = "view=Data&cols=Activity&user=" + user;

            // A disabled UI section answers with an empty body.
            using (new ConfigSectionSwap("ui", "<ui enabled=\"false\" />"))
                Assert.Equal("", new TestRequest("GET", "/report.axd", query).Run(new UiAnalyticsHandler()));
            using (new ConfigSectionSwap("api", "<api enabled=\"true\" localOnly=\"true\" />"))
            {
                // With localOnly, a request from a non-local address gets an empty body, while the
                // default local address gets the data.
                Assert.Equal("", Api(query, "203.0.113.5"));
                Assert.Contains("Secret", Api(query));
            }
            using (new ConfigSectionSwap("api", "<api enabled=\"true\" localOnly=\"false\" />"))
                Assert.Contains("Secret", Api(query, "203.0.113.5"));
        }
    }
}
