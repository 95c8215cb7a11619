/*
 * Contract for an attachment whose content is read as bytes or saved locally.
 */
namespace Evtalix.Model.Adapters
{
	public interface IAttachmentAdapter
	{
		string FileName { get; }
		string DisplayName { get; }
		int Size { get; }
		string SaveAsLocalFile();
		byte[] GetContent();
	}
}
