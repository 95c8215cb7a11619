/*
 * Describes a file attached to a task: its name, type, length, description and upload date. It
 * also links the file to a project, a message and the uploading user.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Evtalix.EasyProjects.Client.Model
{
    [DebuggerDisplay("Entity.TaskAttachment")]
	public class TaskAttachment
	{

		public int TaskAttachmentID { get; set; }

		public string FileName { get; set; }

		public string FileType { get; set; }

		public int FileLength { get; set; }

		/// <summary>
		/// FileContents is typed object, so any value can be stored and nothing here fixes its
		/// form.
		/// </summary>
		public object FileContents { get; set; }

		public string Description { get; set; }

		public DateTime UploadDate { get; set; }

		public int ProjectID { get; set; }

		public int MessageID { get; set; }

		[DataMember(Name = "TaskID")]
		public int TaskID { get; set; }

		[DataMember(Name = "UserID")]
		public int UserID { get; set; }

	}
}
