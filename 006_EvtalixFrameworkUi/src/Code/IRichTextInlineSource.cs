namespace Evtalix.Framework.Ui.Code
{
    /// <summary>
    /// Something a rich text editor can show inline, such as an attachment of the text's item.
    /// </summary>
    public interface IRichTextInlineSource
    {
    }
}
