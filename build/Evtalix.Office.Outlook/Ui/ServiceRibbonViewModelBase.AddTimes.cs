/*
 * Turns the Outlook items selected when a ribbon control fires into time entries submitted to the
 * time tracker store. Appointments, tasks and mail items are handled in that order, each in its
 * own loop. For each item an entry key is built, a start time is picked, and each submission is
 * awaited before the next item. Tasks and mail first ask the registered entry key providers for a
 * key and otherwise build one from the item's own fields.
 */
namespace Evtalix.Office.Outlook.Ui {
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Threading.Tasks;
	using Evtalix.EasyProjects.Ui.Events;
	using Evtalix.Framework.Events;
	using Evtalix.Framework.Settings;
	using Evtalix.Framework.Ui.Events;
	using Evtalix.Office.Common;
	using Evtalix.Office.Outlook.Extensions;
	using Evtalix.TimeTracker.Ui;
	using Evtalix.TimeTracker.Ui.Model;
	using Caliburn.Micro;
	using Microsoft.Office.Core;
	using Microsoft.Office.Interop.Outlook;
	using NLog;

	public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase
		, IHandle<SettingChanged<ClientSettings>>
		, IHandle<SyncServiceProgressInfo>
		, IHandle<ShowMyAssigneeFolderRequest>
		, IHandle<AppInitialized> {
		/// <summary>
		/// Nothing is submitted unless the ribbon context is a Selection holding at least one item;
		/// any other context returns at once.
		/// </summary>
		public async Task AddTimes(IRibbonControl sender) {
			var selection = sender.Context as Selection;
			if (selection != null && selection.Count >= 1) {
				// Resolved once and reused for every task and mail item; list order decides which
				// provider's key wins.
				var entryKeyProviders = IoC.GetAll<IEntryKeyProvider>().ToList();
				var store = IoC.Get<TimeTrackerStore>();

				// Appointments ignore the control's Tag and are always submitted with their own
				// start and end times.
				foreach (AppointmentItem item in selection.OfType<AppointmentItem>()) {
					var sendEmail = "";
					try {
						// Reading the sending account can throw, so the error is logged and the
						// loop goes on; the email is then empty, or null when the item has no
						// sending account.
						sendEmail = item.SendUsingAccount?.SmtpAddress;
					}
					catch (System.Exception e) {
						_logger.Error(e, "An error while get SendUsingAccount");
					}

					var entry = new EntryKey {
						EntryType = EntryType.Appointment,
						EntryID = item.EntryID,
						Subject = item.Subject,
						Email = sendEmail
					};

					// The company falls back to the organizer when the item's Companies field is
					// null.
					await store.SubmitTimeEntry(entry, item.Start.WrapOutlookDateTime(), item.End.WrapOutlookDateTime(),
						item.Companies ?? item.Organizer);
				}

				foreach (TaskItem item in selection.OfType<TaskItem>()) {
					var sendEmail = "";
					try {
						sendEmail = item.SendUsingAccount?.SmtpAddress;
					}
					catch (System.Exception e) {
						_logger.Error(e, "An error while get SendUsingAccount");
					}

					var company = item.Companies ?? item.Owner;
					// Select is lazy, so providers are queried in turn only until one returns a
					// non-null key.
					var entry = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null)
					            ?? new EntryKey {
						            EntryType = EntryType.TaskItem,
						            EntryID = item.EntryID,
						            Subject = item.Subject,
						            Email = sendEmail
					            };

					// Tags "1" to "6" submit that many hours from the task's start date, so Tag
					// "3" sends StartDate with a three-hour span; an unmatched Tag submits nothing
					// for the item.
					if (sender.Tag == "1") {
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							TimeSpan.FromHours(1), company);
					}
					else if (sender.Tag == "2") {
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							TimeSpan.FromHours(2), company);
					}
					else if (sender.Tag == "3") {
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							TimeSpan.FromHours(3), company);
					}
					else if (sender.Tag == "4") {
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							TimeSpan.FromHours(4), company);
					}
					else if (sender.Tag == "5") {
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							TimeSpan.FromHours(5), company);
					}
					else if (sender.Tag == "6") {
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							TimeSpan.FromHours(6), company);
					}
					else if (sender.Tag == "day") {
						// "day" passes the number 1 instead of a span or end time, which selects
						// another SubmitTimeEntry overload.
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							1, company);
					}
					else if (sender.Tag == "fromstart") {
						// "fromstart" ends the entry at the current local time.
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							DateTime.Now, company);
					}
					else if (sender.Tag == "fromstarttodue") {
						// Only tasks accept "fromstarttodue", which ends the entry at the task's
						// due date.
						await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(),
							item.DueDate.WrapOutlookDateTime(), company);
					}
				}

				// Mail entries start at the received time, and the email comes from the sender's
				// address entry rather than a sending account.
				foreach (MailItem item in selection.OfType<MailItem>()) {
					var company = item.Companies ?? item.SenderName;
					var email = item.Sender.GetAddressEntryEmail();
					var entry = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null)
					            ?? new EntryKey {
						            EntryType = EntryType.MailItem,
						            EntryID = item.EntryID,
						            Subject = item.Subject,
						            Email = email
					            };

					if (sender.Tag == "1") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							TimeSpan.FromHours(1), company);
					}
					else if (sender.Tag == "2") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							TimeSpan.FromHours(2), company);
					}
					else if (sender.Tag == "3") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							TimeSpan.FromHours(3), company);
					}
					else if (sender.Tag == "4") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							TimeSpan.FromHours(4), company);
					}
					else if (sender.Tag == "5") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							TimeSpan.FromHours(5), company);
					}
					else if (sender.Tag == "6") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							TimeSpan.FromHours(6), company);
					}
					else if (sender.Tag == "day") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							1, company);
					}
					else if (sender.Tag == "fromstart") {
						await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(),
							DateTime.Now, company);
					}
				}
			}
		}
	}
}
