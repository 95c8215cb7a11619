namespace Evtalix.Framework.Ui.Code
{
    /// <summary>
    /// Editor and format of rich text. A name its callers spell in two letter cases is one value.
    /// </summary>
    public enum TypeOfRichText
    {
        None,
        UnKnown,
        RichTextBox,
        RichText,
        Markdown,
        MarkDown = Markdown,
        Textile,
        HTML,
        Html = HTML,
        HtmlOnly
    }
}
