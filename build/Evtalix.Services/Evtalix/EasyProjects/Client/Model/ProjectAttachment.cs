using System;

namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// A file attached to a project; its description is held by the linked message (MessageID).
	/// </summary>
	public class ProjectAttachment
	{
		public int ProjectAttachmentID { get; set; }

		public int ProjectID { get; set; }

		public int MessageID { get; set; }

		public string FileName { get; set; }

		public string FileType { get; set; }

		public int FileLength { get; set; }

		public string Description { get; set; }

		public DateTime UploadDate { get; set; }

		public int UserID { get; set; }
	}

	/// <summary>
	/// Named by EasyProjectsConnection's alias EpAttachment; no caller reads a member of it.
	/// </summary>
	public class Attachment
	{
	}
}
