using System.Text.RegularExpressions;

namespace PtxUtils.CSS
{
    /// <summary>
    /// Utility methods for transforming CSS
    /// </summary>
    public static class CssTransform
    {
        /// <summary>
        /// Insert the selector string at the beginning of every "selector" in the CSS text.
        /// This is useful for transforming CSS meant to be used in an BloomEditable div so it
        /// affects only specific elements in the bloom page while editing.
        /// 
        /// This is a naive transformation -- it probably won't handle media queries or various
        /// special CSS 3 rules.
        /// </summary>
        [StableAPI]
        public static string NestAllRules(string css, string ancestor)
        {
            return Regex.Replace(css, @"[\r\n]*^[\r]?([^@][^\n\r@]+[\n\r]*\{)", StringUtils.Lf + ancestor + " $1", RegexOptions.Multiline);
        }
    }
}
