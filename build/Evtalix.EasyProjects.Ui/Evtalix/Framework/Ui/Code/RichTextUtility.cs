using System.Net;
using System.Text.RegularExpressions;

namespace Evtalix.Framework.Ui.Code
{
    /// <summary>
    /// Turns HTML (a mail body, a dropped page) into the text of a description editor: Markdown or
    /// Textile markup for those editors, the HTML itself for the others.
    /// </summary>
    public static class RichTextUtility
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        public static string ConvertHtmlToRichText(string html, TypeOfRichText typeOfRichText)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            switch (typeOfRichText)
            {
                case TypeOfRichText.Markdown:
                    return ToMarkup(html, true);
                case TypeOfRichText.Textile:
                    return ToMarkup(html, false);
                default:
                    return html;
            }
        }

        /// <summary>
        /// Headings, bold, italic, links, list items, line and paragraph breaks become markup;
        /// every other tag is dropped and the entities are decoded.
        /// </summary>
        private static string ToMarkup(string html, bool markdown)
        {
            var text = Regex.Replace(html, @"<(head|style|script)\b.*?</\1\s*>|<!--.*?-->", string.Empty, Options);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<h([1-6])\b[^>]*>", m => markdown
                ? "\n\n" + new string('#', int.Parse(m.Groups[1].Value)) + " "
                : "\n\nh" + m.Groups[1].Value + ". ", Options);
            text = Regex.Replace(text, @"</?(b|strong)\b[^>]*>", markdown ? "**" : "*", Options);
            text = Regex.Replace(text, @"</?(i|em)\b[^>]*>", "_", Options);
            text = Regex.Replace(text, @"<a\b[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a\s*>", m => markdown
                ? "[" + m.Groups[2].Value + "](" + m.Groups[1].Value + ")"
                : "\"" + m.Groups[2].Value + "\":" + m.Groups[1].Value, Options);
            text = Regex.Replace(text, @"<li\b[^>]*>", "\n* ", Options);
            text = Regex.Replace(text, @"<br\s*/?>", "\n", Options);
            text = Regex.Replace(text, @"</(p|div|h[1-6]|ul|ol|table|pre|blockquote)\s*>|<(p|div|ul|ol|table|pre|blockquote)\b[^>]*>", "\n\n", Options);
            text = Regex.Replace(text, @"</(tr|li)\s*>", "\n", Options);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t]*\n[ \t]*", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n");
            return text.Trim();
        }
    }
}
