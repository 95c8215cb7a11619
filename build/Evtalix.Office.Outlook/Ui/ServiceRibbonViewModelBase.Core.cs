/*
 * Turns Outlook ribbon callbacks into actions. It publishes events through the event aggregator
 * for sync, full resync, the time sheet window and copy-to-message, project or case requests built
 * from the selected Outlook items. It submits time entries to the time tracker store with
 * durations chosen by the clicked control's Tag, and it reads or writes pane options held in
 * PanesSettings. It also runs a find-by-ID lookup that shares _findText, _findTask and
 * _findingText between the edit box, the search button state and a background task. Most getters
 * return a placeholder while ProductInfo.Current is null, and state changes call
 * InvalidateFolderContextMenu.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Caliburn.Micro;
using Evtalix.Framework.Events;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.EasyProjects.Ui.Events;
using System.Threading.Tasks;
using Microsoft.Office.Core;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using NLog;
using stdole;
using Evtalix.EasyProjects.Ui;
using Microsoft.Office.Interop.Outlook;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase :
        RibbonViewModelBase,
        IHandle<SettingChanged<ClientSettings>>,
        IHandle<SyncServiceProgressInfo>,
        IHandle<ShowMyAssigneeFolderRequest>,
        IHandle<AppInitialized>
    {
        #region Fields

        /// <summary>
        /// Trimmed text from the find-by-ID box. It is returned to the ribbon by findByID_GetText,
        /// used as the lookup key, and reset to empty after each lookup ends.
        /// </summary>
        private string _findText;

        #endregion

        #region Constructors
        /// <summary>
        /// Starts in the Synced state with an empty find text, so the edit box first shows nothing.
        /// </summary>
        protected ServiceRibbonViewModelBase()
        {
            _sync = SyncStatus.Synced;
            _findText = string.Empty;
        }

        /// <summary>
        /// Builds an IPictureDisp from the built-in "NewTask" Office image, which is the picture
        /// type the ribbon image callbacks hand back.
        /// </summary>
        private IPictureDisp GetProgressImage()
        {
            return OlApplicationWrapper.GetImageMso("NewTask").ToPictureDisp();
        }

        /// <summary>
        /// Opens settings instead of syncing when the add-in isn't configured. Otherwise it records
        /// telemetry and publishes a SyncRequest on a background thread, carrying a new
        /// SyncProgress object that this method does not keep.
        /// </summary>
        private void SyncData()
        {
            if (Settings.IsNotConfigured)
            {
                PublishEvent(new ShowSettingsEvent());
                return;
            }

            var progress = new SyncProgress();

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.MenuSync);

            EventAggregator.PublishOnBackgroundThread(new SyncRequest(progress));
        }

        /// <summary>
        /// Switches the Outlook window to the mail module.
        /// </summary>
        private void GotoMail()
        {
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleMail);
        }

        /// <summary>
        /// Publishes one Message request per selected task and mail, with the item's plain Body.
        /// Notes and appointments in the selection publish nothing here, and a null selection
        /// publishes nothing. The selection wrapper is disposed when the using block ends.
        /// </summary>
        private void CopyTextAndMessage()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.MenuCopyMessage);
            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                if (selection != null)
                {
                    foreach (var task in selection.TaskItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message) { Message = task.Body });
                    foreach (var mail in selection.MailItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message) { Message = mail.Body });
                }
            }
        }

        /// <summary>
        /// Publishes one Project request per selected task, mail, note and appointment, passing the
        /// item itself as Context so the receiver can reach the source item. Mail bodies come from
        /// HTMLBody run through HtmlRemoval.CleanupHtml, while task bodies pass unchanged. Notes
        /// carry no Title.
        /// </summary>
        private void CopyTextAndNewProject()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.MenuNewProject);

            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                if (selection != null)
                {
                    foreach (var task in selection.TaskItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Title = task.Subject,
                            Message = task.Body,
                            Context = task
                        });
                    foreach (var email in selection.MailItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Title = email.Subject,
                            Message = HtmlRemoval.CleanupHtml(email.HTMLBody),
                            Context = email
                        });
                    foreach (var note in selection.NoteItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Message = HtmlRemoval.CleanupHtml(note.Body),
                            Context = note
                        });
                    foreach (var apoit in selection.AppoitmentsItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Title = apoit.Subject,
                            Message = HtmlRemoval.CleanupHtml(apoit.Body),
                            Context = apoit
                        });
                }
            }
        }

        /// <summary>
        /// Mirrors CopyTextAndNewProject but with the CrmCase request type, and it records no
        /// telemetry.
        /// </summary>
        private void CopyTextAndNewCase()
        {
            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                if (selection != null)
                {
                    foreach (var task in selection.TaskItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = task.Subject,
                            Message = task.Body,
                            Context = task
                        });
                    foreach (var email in selection.MailItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = email.Subject,
                            Message = HtmlRemoval.CleanupHtml(email.HTMLBody),
                            Context = email
                        });
                    foreach (var note in selection.NoteItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Message = HtmlRemoval.CleanupHtml(note.Body),
                            Context = note
                        });
                    foreach (var apoit in selection.AppoitmentsItems)
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = apoit.Subject,
                            Message = HtmlRemoval.CleanupHtml(apoit.Body),
                            Context = apoit
                        });
                }
            }
        }

        /// <summary>
        /// Acts only on items that pass AddinItemsFilter. It wraps the item in a TaskAdapter and
        /// opens the URL only when the adapter's TaskId is non-empty; otherwise nothing happens.
        /// </summary>
        private void OpenInFrToURL(TaskItem taskItem)
        {
            if (AddinItemsFilter.IsValidItem(taskItem))
            {
                var task = new TaskAdapter(taskItem, false);
                if (task.TaskId.IsNotEmptyId())
                {
                    _urlService.OpenTask(task.TaskId);
                }
            }
        }

        #endregion

        #region Show time in time sheet
        /// <summary>
        /// Submits a time entry for every appointment, task and mail in the selection the control
        /// was invoked on, inside DoWithReport. Appointments ignore the Tag and always submit their
        /// start-to-end span. For tasks and mails the Tag picks the duration: for example, Tag "3"
        /// on a selected mail submits three hours. A Tag matching none of the constants submits
        /// nothing for tasks or mails.
        /// </summary>
        public void SubmitToTimeSheet(IRibbonControl sender)
        {
            _logger.DoWithReport(
                async () =>
                {
                    // Values compared with sender.Tag below. "1" to "6" map to that many hours,
                    // "day" selects the overload taking 1, and the two "fromstart" values use item
                    // dates.
                    const string TimeActionDefault = "1",
                        TimeActionDouble = "2",
                        TimeActionTriple = "3",
                        TimeActionQuadro = "4",
                        TimeActionSix = "6",
                        TimeActionFivefold = "5",
                        TimeActionDay = "day",
                        TimeActionFromStart = "fromstart",
                        TimeActionFromStartToDue = "fromstarttodue";

                    // A Context that isn't a Selection yields null through "as", and an empty
                    // selection fails the Count check; either way nothing is submitted.
                    var selection = sender.Context as Selection;
                    if (selection != null && selection.Count >= 1)
                    {
                        // Key providers are fetched once for the whole selection. For tasks and
                        // mails, the first provider returning a non-null key wins; appointments
                        // always get a plain EntryKey.
                        var providers = IoC.GetAll<IEntryKeyProvider>().ToList();
                        var store = IoC.Get<TimeTrackerStore>();
                        foreach (AppointmentItem item in selection.OfType<AppointmentItem>())
                        {
                            // Reading the sending account can throw. The error is logged and email
                            // stays "", while an item with no account gives null through the ?.
                            // operator.
                            var email = "";

                            try
                            {
                                email = item.SendUsingAccount?.SmtpAddress;
                            }
                            catch (System.Exception x)
                            {
                                _logger.Error(x, "An error while get SendUsingAccount");
                            }

                            var entry = new EntryKey()
                            {
                                EntryType = EntryType.Appointment,
                                EntryID = item.EntryID,
                                Subject = item.Subject,
                                Email = email
                            };

                            // The company falls back to the organizer when Companies is null. Both
                            // times pass through WrapOutlookDateTime before submission.
                            await store.SubmitTimeEntry(entry,
                                item.Start.WrapOutlookDateTime(), item.End.WrapOutlookDateTime(), item.Companies ?? item.Organizer);
                        }
                        foreach (TaskItem item in selection.OfType<TaskItem>())
                        {
                            // The company falls back to the task owner when Companies is null.
                            var company = item.Companies ?? item.Owner;

                            var email = "";

                            try
                            {
                                email = item.SendUsingAccount?.SmtpAddress;
                            }
                            catch (System.Exception x)
                            {
                                _logger.Error(x, "An error while get SendUsingAccount");
                            }

                            // Falls back to a TaskItem key built from the item only when no
                            // provider recognises it.
                            var entry = providers.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null)
                                ?? new EntryKey()
                                {
                                    EntryType = EntryType.TaskItem,
                                    EntryID = item.EntryID,
                                    Subject = item.Subject,
                                    Email = email
                                };

                            if (sender.Tag == TimeActionDefault)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(1), company);
                            }
                            else if (sender.Tag == TimeActionDouble)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(2), company);
                            }
                            else if (sender.Tag == TimeActionTriple)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(3), company);
                            }
                            else if (sender.Tag == TimeActionQuadro)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(4), company);
                            }
                            else if (sender.Tag == TimeActionFivefold)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(5), company);
                            }
                            else if (sender.Tag == TimeActionSix)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(6), company);
                            }
                            else if (sender.Tag == TimeActionDay)
                            {
                                // "day" calls the SubmitTimeEntry overload that takes the number 1
                                // instead of a TimeSpan.
                                await store.SubmitTimeEntry(entry, 1, company);
                            }
                            else if (sender.Tag == TimeActionFromStart)
                            {
                                // Submits the span from the task's StartDate to the current local
                                // time.
                                await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), DateTime.Now, company);
                            }
                            else if (sender.Tag == TimeActionFromStartToDue)
                            {
                                // Only tasks have the start-to-due case; a mail clicked with this
                                // Tag submits nothing.
                                await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(), company);
                            }
                        }

                        foreach (MailItem item in selection.OfType<MailItem>())
                        {
                            // The company falls back to the sender's display name, and the email
                            // is read from the Sender address entry.
                            var company = item.Companies ?? item.SenderName;

                            var email = item.Sender.GetAddressEntryEmail();

                            var entry = providers.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null) 
                                ?? new EntryKey()
                                {
                                    EntryType = EntryType.MailItem,
                                    EntryID = item.EntryID,
                                    Subject = item.Subject,
                                    Email = email
                                };

                            if (sender.Tag == TimeActionDefault)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(1), company);
                            }
                            else if (sender.Tag == TimeActionDouble)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(2), company);
                            }
                            else if (sender.Tag == TimeActionTriple)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(3), company);
                            }
                            else if (sender.Tag == TimeActionQuadro)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(4), company);
                            }
                            else if (sender.Tag == TimeActionFivefold)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(5), company);
                            }
                            else if (sender.Tag == TimeActionSix)
                            {
                                await store.SubmitTimeEntry(entry, TimeSpan.FromHours(6), company);
                            }
                            else if (sender.Tag == TimeActionDay)
                            {
                                await store.SubmitTimeEntry(entry, 1, company);
                            }
                            else if (sender.Tag == TimeActionFromStart)
                            {
                                // For mails, "fromstart" measures from ReceivedTime to now.
                                await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now, company);
                            }
                        }
                    }
                }, "SubmitToTimeSheet");
        }
        #endregion
        #region Navigate to my workfolder
        /// <summary>
        /// Navigates to the Solutions module and, when a connection exists, selects its MyWork root
        /// folder. It then navigates to Solutions again and activates the "AddinTab" ribbon tab. A
        /// failure while activating the tab is handled as non-critical.
        /// </summary>
        public void Handle(ShowMyAssigneeFolderRequest message)
        {
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleSolutions);

            if (OlConnection != null)
            {
                var rootFolder = OlConnection.Store.RootFolder.MyWork;
                OlApplicationWrapper.SelectFolder(rootFolder);
            }

            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleSolutions);

            _logger.DoAndHandleAsNonCriticalException(
                () =>
                {
                    RibbonUi.ActivateTab("AddinTab");
                }, "Handle(ShowMyAssigneeFolderRequest)");
        }
        #endregion

        #region Open,close,toggle Panes in ribbon

        /// <summary>
        /// Forwards to ExecutePanesCommand with true as the third argument; TogglePaneOption passes
        /// false.
        /// </summary>
        public void OpenPane(IRibbonControl sender, bool pressed)
        {
            _logger.DoWithReport(
                () =>
                {
                    ExecutePanesCommand(sender, pressed, true);
                }, "OpenPane");
        }

        /// <summary>
        /// Reports whether the custom task pane found by the control's Tag is visible. It returns
        /// false until product info is loaded, and a lookup failure goes to the non-critical
        /// handler.
        /// </summary>
        public bool IsTaskPaneOpened(IRibbonControl control)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }

            return _logger.DoAndHandleAsNonCriticalException(
                 () => GetCustomTaskPane(control.Tag).TaskPane.Visible, "IsTaskPaneOpened");
        }

        /// <summary>
        /// Reads, by reflection, the bool property of PanesSettings whose name equals the control's
        /// Tag. A Tag that is not such a property name makes the lookup fail inside the
        /// non-critical handler.
        /// </summary>
        public bool IsPaneChecked(IRibbonControl control)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }

            return _logger.DoAndHandleAsNonCriticalException(
                 () =>
                 {
                     var settings = SettingsManager.LoadSettings<PanesSettings>("IsPaneChecked");
                     return (bool)settings.GetType().GetProperty(control.Tag).GetValue(settings);
                 }, "IsPaneChecked");
        }

        /// <summary>
        /// Stores the pressed state in the PanesSettings property named by the Tag and saves it,
        /// then runs the pane command. The two steps sit in separate wrappers, so the pane command
        /// is attempted after the save step.
        /// </summary>
        public void TogglePaneOption(IRibbonControl sender, bool pressed)
        {
            _logger.DoWithReport(
                () =>
                {
                    var settings = SettingsManager.LoadSettings<PanesSettings>("TogglePaneOption");
                    var prop = settings.GetType().GetProperty(sender.Tag);
                    prop.SetValue(settings, pressed);
                    SettingsManager.SaveSettings(settings);
                }, "TogglePaneOption");

            _logger.DoAndHandleAsNonCriticalException(
                () =>
                {
                    ExecutePanesCommand(sender, pressed, false);
                }, "TogglePaneOption");
        }

        #endregion

        #region Title and Labels/Captions

        /// <summary>
        /// Returns "[loading...]" before product info exists. Otherwise it looks up labelId in the
        /// Outlook resources and falls back to labelId itself, so a missing resource "btnSync"
        /// shows as "btnSync". The tag argument is not used.
        /// </summary>
        public override string GetLabelText(string labelId, string tag = null)
        {
            if (ProductInfo.Current == null)
            {
                return "[loading...]";
            }

            var res = OlResx.ResourceManager.GetObject(labelId)?.ToString()
               ?? string.Format("{0}", labelId);

            return res;
        }
        #endregion

        #region Find By ID

        /// <summary>
        /// Clears the find text and invalidates the menu, so the ribbon reads the empty text back.
        /// </summary>
        private void CleanFindById()
        {
            _findText = string.Empty;
            InvalidateFolderContextMenu();
        }


        /// <summary>
        /// Blank or whitespace input is ignored and keeps the previous text. Otherwise the trimmed
        /// value starts a lookup at once: "  42 " searches "42".
        /// </summary>
        public void findByID_OnChange(IRibbonControl sender, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return;
            _findText = value.Trim();
            findByID(sender);
        }

        /// <summary>
        /// The search button is enabled only when sync is possible and no lookup is running. While
        /// a lookup is in flight, _findTask is non-null, so the button stays disabled until the
        /// continuation clears it.
        /// </summary>
        public bool getSearchButtonEnabled(IRibbonControl sender)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }

            return _logger.DoAndHandleAsCriticalException(

                () => GetCanSyncAll() && _findTask == null, "getSearchButtonEnabled", false);
        }

        /// <summary>
        /// Chooses the supertip by whether the add-in is configured, so an unconfigured user sees
        /// the alternate text.
        /// </summary>
        public string getSearchButtonSupertip(IRibbonControl sender)
        {
            if (ProductInfo.Current == null)
            {
                return "";
            }

            return _logger.DoAndHandleAsCriticalException(
                () => !Settings.IsNotConfigured ? OlResx.Ribbon_FindByIdSearchButtonSupertip : OlResx.Ribbon_FindByIdSearchButtonSupertipNotConfiuged, "getSearchButtonSupertip", false);
        }

        /// <summary>
        /// Ignores a repeat request for the same text while that text's lookup is still running. It
        /// then records the searched text and starts a background lookup under a wait cursor. The
        /// lookup first looks in the local Outlook tasks and opens a match directly, then asks the
        /// connection cache for the ID. If that fails it shows a not-found message; if it succeeds
        /// it fetches the activity details and publishes ShowActivityEvent. Every path calls
        /// CleanFindById.
        /// </summary>
        public void findByID(IRibbonControl sender)
        {
            _logger.DoAndHandleAsCriticalException(
                () =>
                {
                    if (_findTask != null && _findText == _findingText)
                        return;

                    EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.MenuQuickFind);
                    _logger.DoWithWaitCursor(
                        () =>
                        {
                            _findingText = _findText;
                            _findTask = Task.Run(async () =>
                                {
                                    // The local match uses the text converted with ToId, while the
                                    // cache lookup below uses the raw text.
                                    var userWorkFolderTaskFromCache = OlConnection.Tasks.Get(_findText.ToId())?.FirstOrDefault();
                                    if (userWorkFolderTaskFromCache != null)
                                    {
                                        userWorkFolderTaskFromCache.Display();
                                        CleanFindById();
                                        return;
                                    }

                                    var connection = await _connection();
                                    var taskFromCache = await connection.Cache.ActivityNames.TryGetById(_findText);

                                    // A null result or a result with an empty Id both count as not
                                    // found.
                                    if (taskFromCache == null || taskFromCache.Id.IsEmptyId())
                                    {
                                        MessageBox.Show(string.Format(
                                            OlResx.DisplayRequest_NotFoundById, _findText),
                                            OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK,
                                            MessageBoxImage.Exclamation);

                                        CleanFindById();
                                        return;
                                    }

                                    // The connection is obtained again through _connection before
                                    // the details request instead of reusing the earlier one.
                                    connection = await _connection();
                                    var details = await connection.Ui.GetActivityDetails(taskFromCache.Id);
                                    PublishEvent(new ShowActivityEvent { Activity = details.Activity });
                                    CleanFindById();
                                }
                            );
                            // Invalidating right after the task starts lets the search button
                            // re-query its state and show as disabled while _findTask is set.
                            InvalidateFolderContextMenu();
                            // A ContinueWith without options runs whether the task succeeds or
                            // faults. The in-flight fields are therefore always reset and the
                            // button re-enabled.
                            _findTask.ContinueWith(o =>
                            {
                                _findTask = null;
                                _findingText = null;
                                InvalidateFolderContextMenu();
                            });
                        });
                }, "findByID", false);
        }

        /// <summary>
        /// Gives the ribbon the current find text, which is empty after any lookup finishes.
        /// </summary>
        public string findByID_GetText(IRibbonControl sender)
        {
            return _findText;
        }
        #endregion

        #region Full sync

        /// <summary>
        /// Records telemetry before the configuration check, unlike SyncData. It opens settings
        /// when unconfigured; otherwise it publishes FullReSyncRequest on a background thread.
        /// </summary>
        public void FullReSync(IRibbonControl control)
        {
            _logger.DoWithReport(
                () =>
                {
                    EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.MenuReSync);

                    if (Settings.IsNotConfigured)
                    {
                        PublishEvent(new ShowSettingsEvent());
                        return;
                    }

                    EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
                }, "FullReSync");
        }
        #endregion


        /// <summary>
        /// Records telemetry and asks for the time sheet window; no configuration check is made
        /// here.
        /// </summary>
        public void OpenTimeSheet(IRibbonControl control)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.MenuTimeSheet);
            PublishEvent(new ShowEpTimeSheetWindowEvent());
        }

        /// <summary>
        /// Invalidates the folder context menu once initialization is announced, so callbacks that
        /// returned placeholders while ProductInfo.Current was null can be asked again.
        /// </summary>
        public void Handle(AppInitialized message)
        {
            InvalidateFolderContextMenu();
        }
    }
}
