using System.IO;

namespace ActivityTrackingLog.Utils
{
    /// <summary>
    /// Reads the report templates and styles embedded from the Resources folder.
    /// </summary>
    internal static class ResourceHelper
    {
        public static string GetListLayoutStyles()
        {
            return GetResourceText("ListLayout.css");
        }

        public static string GetListThemeStyles()
        {
            return GetResourceText("ListTheme.css");
        }

        public static string GetListControlHtml()
        {
            return GetControlHtml("ListControl.html");
        }

        public static string GetListPageHtml()
        {
            return GetPageHtml(GetListControlHtml());
        }

        public static string GetChartControlHtml()
        {
            return GetControlHtml("ChartControl.html");
        }

        public static string GetChartPageHtml()
        {
            return GetPageHtml(GetChartControlHtml());
        }

        /// <summary>
        /// A control is the shared head (its wrapper, styles and reload script) followed by the
        /// report's own body, which closes the wrapper.
        /// </summary>
        private static string GetControlHtml(string bodyFileName)
        {
            return GetResourceText("ControlHead.html") + GetResourceText(bodyFileName);
        }

        /// <summary>
        /// A page is the whole HTML document around its report's control template.
        /// </summary>
        private static string GetPageHtml(string controlHtml)
        {
            return GetResourceText("Page.html").Replace("{control_html}", controlHtml);
        }

        private static string GetResourceText(string fileName)
        {
            var assembly = typeof(ResourceHelper).Assembly;
            using (var stream = assembly.GetManifestResourceStream("ActivityTrackingLog.Resources." + fileName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
