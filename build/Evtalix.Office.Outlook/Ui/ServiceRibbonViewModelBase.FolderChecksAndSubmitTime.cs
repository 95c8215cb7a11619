/*
 * Decides from a ribbon control's context whether folder and task commands apply, and submits
 * tracked time for selected Outlook items. The folder checks compare the context folder's path
 * with the connected store's Projects and MyWork root folder paths. SubmitTimeForSelection goes
 * through the selection in three passes: appointments, then tasks, then mail. For each item it
 * builds an EntryKey and awaits the store's SubmitTimeEntry, one item at a time. For tasks and
 * mail, the control's Tag chooses the duration or time range to submit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Services;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Autofac;
using Caliburn.Micro;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using NLog;
using NLog.Fluent;
using Folder = Microsoft.Office.Interop.Outlook.Folder;
using IRibbonControl = Microsoft.Office.Core.IRibbonControl;
using Task = System.Threading.Tasks.Task;
using WindowsFormsHost = System.Windows.Forms.Integration.WindowsFormsHost;
using Evtalix.Office.Outlook.OutlookIntegration;

namespace Evtalix.Office.Outlook.Ui
{
	public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase
		, IHandle<SettingChanged<ClientSettings>>
		, IHandle<SyncServiceProgressInfo>
		, IHandle<ShowMyAssigneeFolderRequest>
		, IHandle<AppInitialized>
	{
		/// <summary>
		/// Returns true when the context folder's path starts with the Projects or MyWork root
		/// path, so folders nested at any depth match. Returns false when the context is not data
		/// store items, is not a MAPIFolder, or no connection exists.
		/// </summary>
		public bool IsInProjectsOrMyWorkFolder(IRibbonControl sender)
		{
			if (!IsDataStoreContextItems(sender))
				return false;

			var folder = sender.Context as MAPIFolder;
			if (folder != null && OlConnection != null)
			{
				OutlookStore store = OlConnection.Store;
				return folder.FolderPath.StartsWith(store.RootFolder.Projects.FolderPath)
					|| folder.FolderPath.StartsWith(store.RootFolder.MyWork.FolderPath);
			}
			return false;
		}

		/// <summary>
		/// Matches only the Projects root itself, by exact path equality.
		/// </summary>
		public bool IsProjectsRootFolder(IRibbonControl sender)
		{
			if (!IsDataStoreContextItems(sender))
				return false;

			var folder = sender.Context as MAPIFolder;
			if (folder != null && OlConnection != null)
			{
				OutlookStore store = OlConnection.Store;
				return folder.FolderPath == store.RootFolder.Projects.FolderPath;
			}
			return false;
		}

		/// <summary>
		/// Requires a prefix match but excludes equality, so a folder under Projects returns true
		/// and Projects itself returns false.
		/// </summary>
		public bool IsProjectSubfolder(IRibbonControl sender)
		{
			if (!IsDataStoreContextItems(sender))
				return false;

			var folder = sender.Context as MAPIFolder;
			if (folder != null && OlConnection != null)
			{
				OutlookStore store = OlConnection.Store;
				return folder.FolderPath != store.RootFolder.Projects.FolderPath
					&& folder.FolderPath.StartsWith(store.RootFolder.Projects.FolderPath);
			}
			return false;
		}

		/// <summary>
		/// Accepts either a ribbon control or a raw context object, and falls back to the sender
		/// when there is no control context. The result is returned as an object.
		/// </summary>
		private object HasValidTaskSelection(object sender)
		{
			if (!IsDataStoreContextItems(sender))
				return false;

			var control = sender as IRibbonControl;
			object context = control?.Context ?? sender;

			// For a Selection or a list, one valid TaskItem is enough to return true. Any other
			// context is passed to IsValidItem through dynamic dispatch, so the overload is chosen
			// at runtime from the object's actual type.
			var selection = context as Selection;
			if (selection != null)
				return selection.OfType<TaskItem>().Any(AddinItemsFilter.IsValidItem);

			var items = context as IList<object>;
			if (items != null)
				return items.OfType<TaskItem>().Any(AddinItemsFilter.IsValidItem);

			return AddinItemsFilter.IsValidItem((dynamic)context);
		}

		public async Task SubmitTimeForSelection(IRibbonControl sender)
		{
			var selection = sender.Context as Selection;
			// A missing or empty selection submits nothing.
			if (selection != null && selection.Count >= 1)
			{
				// The providers are collected once and reused for every task and mail item below.
				List<IEntryKeyProvider> entryKeyProviders = IoC.GetAll<IEntryKeyProvider>().ToList();
				var store = IoC.Get<TimeTrackerStore>();

				foreach (AppointmentItem appointment in selection.OfType<AppointmentItem>())
				{
					// If reading the account throws, the error is logged and email stays empty. A
					// null account gives null instead.
					string email = "";
					try
					{
						email = appointment.SendUsingAccount?.SmtpAddress;
					}
					catch (System.Exception ex)
					{
						_logger.Error(ex, "An error while get SendUsingAccount");
					}

					var key = new EntryKey
					{
						EntryType = EntryType.Appointment,
						EntryID = appointment.EntryID,
						Subject = appointment.Subject,
						Email = email
					};
					// Appointments use their own Start and End times, whatever the Tag is. Company
					// falls back to Organizer when Companies is null.
					await store.SubmitTimeEntry(key,
						OutlookDateTimeExtensions.WrapOutlookDateTime(appointment.Start),
						OutlookDateTimeExtensions.WrapOutlookDateTime(appointment.End),
						appointment.Companies ?? appointment.Organizer);
				}

				foreach (TaskItem item in selection.OfType<TaskItem>())
				{
					string company = item.Companies ?? item.Owner;
					string email = "";
					try
					{
						email = item.SendUsingAccount?.SmtpAddress;
					}
					catch (System.Exception ex)
					{
						_logger.Error(ex, "An error while get SendUsingAccount");
					}

					// The first provider that returns a non-null key wins. Only when every
					// provider returns null is a plain key built from the item.
					EntryKey entry = entryKeyProviders
						.Select(x => x.GetKeyFromItem(item))
						.FirstOrDefault(x => x != null);
					if (entry == null)
					{
						entry = new EntryKey
						{
							EntryType = EntryType.TaskItem,
							EntryID = item.EntryID,
							Subject = item.Subject,
							Email = email
						};
					}

					// Tags "1" to "6" submit that many hours, and "day" passes the integer 1.
					// "fromstart" runs from StartDate to now, and "fromstarttodue" runs from
					// StartDate to DueDate. Any other Tag submits nothing for the item.
					if (sender.Tag == "1")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(1), company);
					else if (sender.Tag == "2")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(2), company);
					else if (sender.Tag == "3")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(3), company);
					else if (sender.Tag == "4")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(4), company);
					else if (sender.Tag == "5")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(5), company);
					else if (sender.Tag == "6")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(6), company);
					else if (sender.Tag == "day")
						await store.SubmitTimeEntry(entry, 1, company);
					else if (sender.Tag == "fromstart")
						await store.SubmitTimeEntry(entry, OutlookDateTimeExtensions.WrapOutlookDateTime(item.StartDate), (DateTime?)DateTime.Now, company);
					else if (sender.Tag == "fromstarttodue")
						await store.SubmitTimeEntry(entry, OutlookDateTimeExtensions.WrapOutlookDateTime(item.StartDate), OutlookDateTimeExtensions.WrapOutlookDateTime(item.DueDate), company);
				}

				foreach (MailItem item in selection.OfType<MailItem>())
				{
					string company = item.Companies ?? item.SenderName;
					// The sender's address is read without a try block, unlike the account lookups
					// above.
					string email = OutlookExtensions.GetAddressEntryEmail(item.Sender);

					EntryKey entry = entryKeyProviders
						.Select(x => x.GetKeyFromItem(item))
						.FirstOrDefault(x => x != null);
					if (entry == null)
					{
						entry = new EntryKey
						{
							EntryType = EntryType.MailItem,
							EntryID = item.EntryID,
							Subject = item.Subject,
							Email = email
						};
					}

					// Mail has no "fromstarttodue" branch, so that Tag submits nothing for mail.
					// Its "fromstart" range begins at ReceivedTime.
					if (sender.Tag == "1")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(1), company);
					else if (sender.Tag == "2")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(2), company);
					else if (sender.Tag == "3")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(3), company);
					else if (sender.Tag == "4")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(4), company);
					else if (sender.Tag == "5")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(5), company);
					else if (sender.Tag == "6")
						await store.SubmitTimeEntry(entry, TimeSpan.FromHours(6), company);
					else if (sender.Tag == "day")
						await store.SubmitTimeEntry(entry, 1, company);
					else if (sender.Tag == "fromstart")
						await store.SubmitTimeEntry(entry, OutlookDateTimeExtensions.WrapOutlookDateTime(item.ReceivedTime), (DateTime?)DateTime.Now, company);
				}
			}
		}
	}
}
