/*
 * Attachment contract: names, size, a settable local path, saving or deleting a local copy, and
 * the content as bytes.
 */
namespace Evtalix.Model.Adapters
{
    public interface IAttachmentAdapter
    {
        string FileLocalPath { get; set; }
        string FileName { get; }
        string DisplayName { get; }
        int Size { get; }

        void SaveAsLocalFile();

        void DeleteLocalFile();

        byte[] GetContent();
    }
}
