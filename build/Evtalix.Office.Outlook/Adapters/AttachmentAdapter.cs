/*
 * Wraps an Outlook attachment, exposing its file name, display name and size, and gets its bytes
 * by first saving it into the temp folder under an escaped file name.
 */
using System.Diagnostics;
using Evtalix.Framework;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Extensions;
using NLog;
using System.IO;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Adapters
{
	[DebuggerDisplay( "Adapter.Attachment.{FileName}" )]
	public class AttachmentAdapter : IAttachmentAdapter
	{
		public string FileName => Item.FileName;

		public string DisplayName => Item.DisplayName;

		public int Size => Item.Size;

		public Attachment Item { get; private set; }

		public AttachmentAdapter( Attachment attachmentItem )
		{
			Item = attachmentItem;
		}

		public string SaveAsLocalFile()
		{
			var tempFileName = Path.Combine(Path.GetTempPath(), FileName.EscapeForFileName());
			Item.SaveAsFile(tempFileName);
			return tempFileName;
		}
		/// <summary>
		/// Goes through SaveAsLocalFile, so each call writes the file again before reading it back
		/// whole.
		/// </summary>
		public byte[] GetContent()
		{
			var tempFileName = SaveAsLocalFile();
			return File.ReadAllBytes(tempFileName);
		}
	}
}
