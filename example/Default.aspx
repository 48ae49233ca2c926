<%@ Page Language="C#" %>
<%@ Import Namespace="ActivityTrackingLog.Utils" %>
<%@ Import Namespace="ActivityTrackingLog.Data" %>
<%@ Import Namespace="ActivityTrackingLog.Web.Helpers" %>
<%@ Import Namespace="ActivityTrackingLog.Web.Utils" %>
<% Log.LogActivity("Example", "Open Default.aspx"); %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>ActivityTrackingLog example</title></head>
<body>
<h1>ActivityTrackingLog example</h1>
<p>
  <button id="log_click" type="button">Log a client activity</button>
  <code id="answer"></code>
</p>
<script type="text/javascript">
document.getElementById('log_click').onclick = function () {
    var request = new XMLHttpRequest();
    request.open('POST', 'activity.axd');
    request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    request.onload = function () { document.getElementById('answer').textContent = request.responseText; };
    request.send('security_key=' + encodeURIComponent('<%= HtmlHelper.GetSecurityKey() %>')
        + '&category=Example&activity=Button%20click&page_url=' + encodeURIComponent(location.pathname));
};
</script>
<h2>Latest entries</h2>
<%= HtmlHelper.RenderList<ActivityItem>(HtmlHelper.ViewTypeEnum.Control, true, 0, 10,
	new[] { new ColumnData("TimeUtc"), new ColumnData("ActivityType"), new ColumnData("Category"), new ColumnData("Activity"), new ColumnData("Sequence") }) %>
<h2>By activity</h2>
<%= HtmlHelper.RenderGroupedList<ActivityItem>(HtmlHelper.ViewTypeEnum.Control, true, 0, 10,
	new[] { new ColumnData("ActivityType"), new ColumnData("Activity"), new ColumnData("Count") }) %>
<p>
  <a href="report.axd?report=List&amp;cols=TimeUtc,ActivityType,Category,Activity,Sequence">List page</a> |
  <a href="report.axd?report=GroupedList&amp;cols=ActivityType,Activity,Count">Grouped list page</a> |
  <a href="report.axd?report=Chart&amp;cols=Activity,Sequence">Chart page</a> |
  <a href="api.axd?view=Data&amp;cols=TimeUtc,ActivityType,Activity">JSON data</a>
</p>
</body>
</html>
