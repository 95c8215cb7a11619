namespace Evtalix.Framework.Ui.Code
{
    /// <summary>
    /// Something a rich text editor can show inline, such as an attachment of the text's item. It
    /// stands in Evtalix.Framework so that the model's attachments can be one.
    /// </summary>
    public interface IRichTextInlineSource
    {
    }
}
