/*
 * Extension helpers for Outlook COM interop: version checks that read the leading digits of the
 * application's version string, helpers for releasing COM references, attachment classification
 * and recipient address lookup. GetMailRecipients calls GetAddressEntryEmail for each recipient.
 * That method tries Exchange-specific lookups before falling back to the entry's plain Address,
 * and returns the marker "NA" when the lookups fail. In the recipient paths, COM errors are logged
 * through the shared NLog logger instead of propagating.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Exception = System.Exception;

namespace Evtalix.Office.Outlook.Extensions
{
	public static class OutlookExtensions
	{
		private static readonly Logger _logger = LogManager.GetLogger("OutlookExtensions");

		public static bool IsOutlook2016(this OlApplicationWrapper app)
		{
			return app.Version.StartsWith("16");
		}

		public static bool IsOutlook2013(this OlApplicationWrapper app)
		{
			return app.Version.StartsWith("15");
		}
		public static bool IsOutlook2013(this Application app)
		{
			return app.Version.StartsWith("15");
		}

		public static bool IsOutlook2010(this Application app)
		{
			return app.Version.StartsWith("14");
		}
		public static bool IsOutlook2010(this OlApplicationWrapper app)
		{
			return app.Version.StartsWith("14");
		}

		public static bool IsOutlook2010OrGreater(this OlApplicationWrapper app)
		{
			if (app.Version.IsNullOrEmpty())
			{
				throw new InvalidOperationException("Version string is empty");
			}

			if (app.Version.Length < 2)
			{
				throw new InvalidOperationException("Can't parse outlook version. Version string: " + app.Version);
			}

			// The first two characters are parsed as the major version. "15.0.4569" gives 15 and
			// returns true, and "12.0" gives 12 and returns false. A one-digit major such as "9.0"
			// fails TryParse on "9." and throws.
			if (!int.TryParse(app.Version.Substring(0, 2), out var major))
			{
				throw new InvalidOperationException("Can't parse outlook version. Version string: " + app.Version);
			}

			return major >= 14;
		}

		public static bool IsOutlook2013OrGreater(this OlApplicationWrapper app)
		{
			// True when the major version is at least 14 but the string does not start with "14",
			// so "15..." and "16..." pass while "14..." fails. It throws in the same cases as
			// IsOutlook2010OrGreater.
			return app.IsOutlook2010OrGreater() && !app.IsOutlook2010();
		}

		public static bool IsOutlook2007(this OlApplicationWrapper app)
		{
			return app.Version.StartsWith("12");
		}

		public static bool IsOutlookVersionSupported(this OlApplicationWrapper app)
		{
			// Only strings starting with "12", "14", "15" or "16" are accepted, so a later major
			// returns false here even though IsOutlook2010OrGreater returns true for it.
			return app.IsOutlook2010() || app.IsOutlook2007() || app.IsOutlook2013() || app.IsOutlook2016();
		}

		public static void ReleaseCOMObjects()
		{
		    // Runs on the thread pool and returns at once without waiting. The second collect
		    // reclaims objects whose finalizers ran during the first wait.
		    Task.Run(() =>
		    {
		        GC.Collect();
		        GC.WaitForPendingFinalizers();
		        GC.Collect();
		        GC.WaitForPendingFinalizers();
		    });
		}

        public static void ReleaseCOMObjectDangerAndFinally(object obj)
		{
			if (obj == null)
				return;

			if(!Marshal.IsComObject(obj))
				return;

			// Loops until the wrapper's reference count reaches zero, which detaches it from its
			// COM object for every .NET holder, so obj must not be used afterwards.
			while (Marshal.ReleaseComObject(obj) > 0) { }
		}

		public static bool IsEmbedded(this Attachment attachment)
		{
			// For mail items the body format decides alone. Plain text is never embedded, while
			// rich text and HTML each compare one attachment property with a fixed value. Other
			// formats and non-mail parents fall through to the checks below.
			if (attachment.Parent is MailItem mi)
			{
				if (mi.BodyFormat == OlBodyFormat.olFormatPlain)
				{
					return false;
				}
				if (mi.BodyFormat == OlBodyFormat.olFormatRichText)
				{
					return (int) attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37050003") == 6;
				}
				if (mi.BodyFormat == OlBodyFormat.olFormatHTML)
				{
					return (int) attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003") == 4;
				}
			}

			// Only embedded-item, OLE and by-reference attachments can count as embedded. Among
			// them, the result is true when either property read below is non-empty.
			if (!(attachment.Type == OlAttachmentType.olEmbeddeditem || attachment.Type == OlAttachmentType.olOLE || attachment.Type == OlAttachmentType.olByReference))
			{
				return false;
			}

			var pr_ATTACHMENT_HIDDEN = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E");
			var pr_ATTACHMENT_FLAGS = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3713001E");
			return (attachment.Type == OlAttachmentType.olEmbeddeditem || attachment.Type == OlAttachmentType.olOLE || attachment.Type == OlAttachmentType.olByReference)
			       && (!string.IsNullOrEmpty(pr_ATTACHMENT_HIDDEN) || !string.IsNullOrEmpty(pr_ATTACHMENT_FLAGS));
		}

		public static Attachment[] GetMailAttachments(this MailItem mailItem)
		{
			// The as cast turns any element that is not an Attachment into a null entry instead of
			// throwing.
			var attachments = mailItem.Attachments.Cast<object>().Select(attachment => attachment as Attachment).ToList();

			return attachments.ToArray();
		}

		public static System.Collections.Generic.IEnumerable<string> GetMailRecipients(this MailItem mailItem)
		{
			var recipients = mailItem.Recipients;
			var emails = new System.Collections.Generic.List<string>();
			foreach (var item in recipients.ComLinq<Recipient>())
			{
				// A COMException on one recipient is logged and that recipient is skipped, while
				// other exception types propagate. "NA" is non-empty, so it is added to the list.
				try
				{
					var email = item.AddressEntry.GetAddressEntryEmail();
                    if (email.IsNotNullOrEmpty())
                    {
                        emails.Add(email);
                    }
                }
				catch (COMException ex)
				{
					_logger.Warn(ex, "An error while get recipient address");
				}
			}

			return emails;
		}

		public static string GetAddressEntryEmail(this AddressEntry entry)
		{
			if (entry == null)
			{
				return null;
			}

			try
			{
				// Exchange entries try a MAPI property first, and any exception from that read is
				// swallowed so the PrimarySmtpAddress lookup runs. "NA" is returned when no
				// Exchange user is found.
				if (entry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
				    entry.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
				{
					try
					{
						return entry.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
					}
					catch (Exception)
					{
					}

					return entry.GetExchangeUser()?.PrimarySmtpAddress ?? "NA";
				}
			}
			catch (COMException ex)
			{
				// Only logged, so the plain Address fallback below still runs.
				_logger.Warn(ex, "An error while get email address by address entry");
			}

			try
			{
				// Non-Exchange entries come here directly. Address may be null, and any exception
				// yields "NA".
				return entry.Address;
			}
			catch (Exception)
			{
				return "NA";
			}
		}
	}
}
