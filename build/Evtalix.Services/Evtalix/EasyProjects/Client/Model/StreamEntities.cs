namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// Downloads: EpRestApi.Get fills Stream and ContentType from the response body. The image
	/// kinds and the logo are read from the web pages beside the API (EpResourceNameConvention).
	/// </summary>
	public class TaskAttachmentStream : StreamEntity
	{
	}

	public class ProjectAttachmentStream : StreamEntity
	{
	}

	public class TaskStatusImage : StreamEntity
	{
	}

	public class ProjectStatusImage : StreamEntity
	{
	}

	public class AvatarImage : StreamEntity
	{
	}

	public class CompanyLogo : StreamEntity
	{
	}

	/// <summary>
	/// Uploads: EpRestApi.Post sends Stream as a file under the owner's id and reads the reply,
	/// whose Id is the new attachment's.
	/// </summary>
	public class TaskAttachmentUpload : StreamEntity
	{
		public int TaskID { get; set; }
	}

	public class ProjectAttachmentUpload : StreamEntity
	{
		public int ProjectID { get; set; }
	}

	public class MessageAttachmentUpload : StreamEntity
	{
		public int MessageID { get; set; }
	}

	/// <summary>
	/// A new version of an existing attachment, whose id is Id.
	/// </summary>
	public class TaskAttachmentUpdateUpload : StreamEntity
	{
	}

	public class ProjectAttachmentUpdateUpload : StreamEntity
	{
	}
}
