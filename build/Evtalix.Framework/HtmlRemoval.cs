/*
 * Turns HTML into plain text or into a reduced HTML fragment. CleanupHtml first deletes doctype,
 * style, comment and xml blocks, then passes every tag through one pattern. Tags in ReplaceWithBr
 * become breaks, and tags missing from ValidHtmlTags vanish but keep their text. Allowed tags are
 * rebuilt with only their listed attributes, and IsScriptUrl screens each href. Blank lines and
 * long runs of breaks are squeezed last.
 */
using System.Text.RegularExpressions;
using System;
using System.Text;
using System.Collections.Generic;
using System.Net;

namespace Evtalix.Framework
{
    public static class HtmlRemoval
    {
        /// <summary>
        /// The text of an HTML fragment, as a plain-text item body shows it: breaks, paragraphs,
        /// divisions and list items end a line, other tags are dropped and entities decoded. Null
        /// stays null.
        /// </summary>
        public static string RemoveHtml(this string html)
        {
            if (html == null) return null;
            // Block-ending tags become newlines before the catch-all strip below, which would
            // otherwise drop them with no break; e.g. "<p>a</p><p>b</p>" gives "a", a newline,
            // "b", and the trailing newline is trimmed.
            var text = Regex.Replace(html, @"<br\s*/?>|</p>|</div>|</li>", Environment.NewLine, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }

        public static string CleanupHtml(string text)
        {
            if (text == null) throw new ArgumentNullException("text", "[NullGuard] text is null.");

            text = Regex.Replace(text, @"&nbsp;", " ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<!DOCTYPE [^>]*>", string.Empty, RegexOptions.IgnoreCase);
            // Without Singleline the dot skips newlines, so the (.|\n) alternation lets style and
            // xml blocks span lines; the lazy quantifier stops at the first closing tag.
            text = Regex.Replace(text, @"<style[^>]*>(.|\n)*?</style>", string.Empty, RegexOptions.IgnoreCase);
            // The lazy .*? ends each comment at its own end marker, and comments may span several
            // lines.
            text = Regex.Replace(text, @"<!--.*?-->", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<xml>(.|\n)*?</xml>", string.Empty, RegexOptions.IgnoreCase);

            Regex regex = new Regex(HTML_TAG_PATTERN, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
            string result = regex.Replace(text, match =>
            {
                // Opening and closing forms alike become a break, so "<p>x</p>" yields "<br />x<br
                // />".
                bool needReplaceWithBr = ReplaceWithBr.ContainsKey((match.Groups["tag"].Value ?? string.Empty).ToLower());
                if (needReplaceWithBr)
                    return "<br />";

                // The unlisted tag is removed but the text around it stays.
                bool validTag = ValidHtmlTags.ContainsKey((match.Groups["tag"].Value ?? string.Empty).ToLower());
                if (!validTag)
                    return string.Empty;

                StringBuilder sb = new StringBuilder(match.Length);
                Group tagStart = match.Groups["tag_start"];
                Group tagEnd = match.Groups["tag_end"];
                Group tag = match.Groups["tag"];
                Group attr = match.Groups["attr"];

                sb.Append(tagStart.Success ? tagStart.Value : "<");
                sb.Append(tag.Value);

                // Each capture holds the whole name=value pair, so the name is cut at the first
                // equals sign, and attributes not listed for this tag are dropped.
                foreach (Capture capture in attr.Captures)
                {
                    int pos = capture.Value.IndexOf('=');
                    if (pos < 1)
                        continue;

                    string name = capture.Value.Substring(0, pos);
                    List<string> allowedAttrs = ValidHtmlTags[tag.Value.ToLower()];
                    if (allowedAttrs == null)
                        continue;
                    bool allowAttr = allowedAttrs.Contains((name ?? string.Empty).ToLower());
                    if (!allowAttr)
                        continue;
                    // Outer quotes are trimmed and inner double quotes escaped before rewrapping,
                    // e.g. href='a"b' is written as href="a&quot;b".
                    string value = capture.Value.Substring(pos + 1).Trim('\'', '"');
                    if (string.Equals(name.Trim(), "href", StringComparison.OrdinalIgnoreCase) && IsScriptUrl(value))
                        continue;
                    sb.Append(" ");
                    sb.Append(name);
                    sb.Append("=\"");
                    sb.Append(value.Replace("\"", "&quot;"));
                    sb.Append("\"");
                }

                sb.Append(tagEnd.Success ? tagEnd.Value : ">");

                return sb.ToString();
            });

            // CRLF, optional whitespace, CRLF and one more whitespace character become a break,
            // e.g. "a\r\n\r\n b" turns into "a<br />b".
            while (Regex.IsMatch(result, @"\r\n\s*\r\n\s", RegexOptions.IgnoreCase))
                result = Regex.Replace(result, @"\r\n\s*\r\n\s", "<br />", RegexOptions.IgnoreCase);
            // Three breaks in a row shrink to two, and the loop repeats so that four also end as
            // two.
            while (Regex.IsMatch(result, @"<br[\s/]*>[\r\n\s]*<br[\s/]*>[\r\n\s]*<br[\s/]*>", RegexOptions.IgnoreCase))
                result = Regex.Replace(result, @"<br[\s/]*>[\r\n\s]*<br[\s/]*>[\r\n\s]*<br[\s/]*>", "<br /><br />", RegexOptions.IgnoreCase);

            return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String Evtalix.Framework.HtmlRemoval::CleanupHtml(System.String)' is null.");
        }

        private static bool IsScriptUrl(string value)
        {
            // Decodes entities and strips whitespace and control characters first so
            // "java&#10;script:" is still caught.
            string decoded = WebUtility.HtmlDecode(value) ?? string.Empty;
            StringBuilder compact = new StringBuilder(decoded.Length);
            foreach (char c in decoded)
                if (!char.IsWhiteSpace(c) && !char.IsControl(c))
                    compact.Append(c);
            string url = compact.ToString().ToLowerInvariant();
            // With no colon, or with '/', '?' or '#' before the first one, the value counts as a
            // relative reference and passes, e.g. "page?a=b:c".
            int colon = url.IndexOf(':');
            if (colon < 0 || url.IndexOfAny(new[] { '/', '?', '#' }, 0, colon) >= 0)
                return false;
            string scheme = url.Substring(0, colon);
            // A scheme that breaks the letter-first scheme syntax counts as a script link; among
            // well-formed schemes only javascript, vbscript and data are rejected.
            if (!Regex.IsMatch(scheme, @"^[a-z][a-z0-9+.\-]*$"))
                return true;
            return scheme == "javascript" || scheme == "vbscript" || scheme == "data";
        }

        /// <summary>
        /// Keys are lower-case tag names that survive cleanup; each list names the lower-case
        /// attributes kept on that tag, and an empty list keeps none.
        /// </summary>
        public static Dictionary<string, List<string>> ValidHtmlTags = new Dictionary<string, List<string>>
    {
        { "br", new List<string>() },
        { "hr", new List<string>() { "style" } },
        { "strong", new List<string>() },
        { "strike", new List<string>() },
        { "sub", new List<string>() },
        { "sup", new List<string>() },
        { "pre", new List<string>() },
        { "b", new List<string>() },
        { "i", new List<string>() },
        { "ul", new List<string>() { "style" } },
        { "li", new List<string>() { "style" } },
        { "a", new List<string>() { "href", "target", "style" } },
    };

        /// <summary>
        /// Only the keys are read: each of these tags becomes a single break.
        /// </summary>
        public static Dictionary<string, string> ReplaceWithBr = new Dictionary<string, string>
    {
        { "table", "br" },
        { "p", "br" },
        { "div", "br" },
        { "td", "br" },
        { "tr", "br" },
        { "th", "br" },
    };

        /// <summary>
        /// tag_start is "&lt;" or "&lt;/", tag may carry a prefix such as o:p, each attr capture is
        /// one name=value pair, and tag_end is "&gt;" or "/&gt;".
        /// </summary>
        private const string HTML_TAG_PATTERN = @"(?'tag_start'</?)(?'tag'\w*:?\w+)((\s+(?'attr'(?'attr_name'\w*:?\w+)(\s*=\s*(?:"".*?""|'.*?'|[^'"">\s]+)))?)+\s*|\s*)(?'tag_end'/?>)";
    }
}
