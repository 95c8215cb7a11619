/*
 * Ribbon callbacks for an Outlook add-in: they log time entries for the selected appointments,
 * tasks and mails, and keep pane toggles in PanesSettings. They also resolve ribbon labels from
 * resources, find a task by a number typed into a ribbon box, start syncs and resyncs, and publish
 * copy or create requests built from the explorer selection. The find-by-ID flow shares _findText,
 * _findingText and _findTask across findByID_OnChange, findByID, getSearchButtonEnabled and
 * findByID_GetText, and InvalidateFolderContextMenu makes the ribbon re-read them. Several getters
 * return a fixed default while ProductInfo.Current is null, and most work runs inside _logger
 * helper wrappers.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.EasyProjects.Ui.Extensions;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Events.Extensions;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Extensions.Tasks;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.Extensions.Ribbon;
using Evtalix.Framework.Ui.Picture;
using Evtalix.Guard;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Microsoft.Office.Core;
using Msg;
using Caliburn.Micro;

using Microsoft.Office.Interop.Outlook;
using Evtalix.Office.Outlook.Ribbon;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.Framework.Extensions.HtmlConverter;
using System.Reflection;

namespace Evtalix.Office.Outlook.Ui
{
    [ComVisible(true)]
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase,
         IHandle<SettingChanged<ClientSettings>>,
          IHandle<SyncServiceProgressInfo>,
           IHandle<ShowMyAssigneeFolderRequest>,
            IHandle<AppInitialized>
    {

        /// <summary>
        /// Reads the Selection from the control's context and does nothing when it is missing or
        /// empty. Appointments are handled first, then tasks, then mails, and each SubmitTimeEntry
        /// is awaited before the next item starts.
        /// </summary>
        public void SubmitToTimeSheet(IRibbonControl sender)
        {
            _logger.DoWithReport(async () =>
            {
                var selection = sender.Context as Selection;
                if (selection != null && selection.Count >= 1)
                {
                    // The providers are resolved once and reused for tasks and mails; appointments
                    // never consult them and always get a freshly built key.
                    var entryKeyProviders = IoC.GetAll<IEntryKeyProvider>().ToList();

                    var store = IoC.Get<TimeTrackerStore>();
                    foreach (var item in selection.OfType<AppointmentItem>())
                    {
                        // Stays "" only when reading the account throws; a null SendUsingAccount
                        // makes the ?. expression yield null instead.
                        var email = "";
                        try
                        {
                            email = item.SendUsingAccount?.SmtpAddress;
                        }
                        catch (System.Exception ex)
                        {
                            _logger.Error(ex, "An error while get SendUsingAccount");
                        }
                        // Appointments ignore the control Tag and submit their own start and end.
                        // The client is Companies, or Organizer when Companies is null (an empty
                        // Companies string is kept).
                        var key = new EntryKey() { EntryType = EntryType.Appointment, EntryID = item.EntryID, Subject = item.Subject, Email = email };
                        await store.SubmitTimeEntry(key, item.Start.WrapOutlookDateTime(), item.End.WrapOutlookDateTime(), item.Companies ?? item.Organizer);

                    }

                    foreach (var item in selection.OfType<TaskItem>())
                    {
                        // ?? falls back to Owner only when Companies is null, not when it is
                        // empty.
                        var client = item.Companies ?? item.Owner;
                        var email = "";
                        try
                        {
                            email = item.SendUsingAccount?.SmtpAddress;
                        }
                        catch (System.Exception ex)
                        {
                            _logger.Error(ex, "An error while get SendUsingAccount");
                        }

                        // The first provider, in IoC.GetAll order, that returns a non-null key
                        // wins; the default Task key is built only when every provider returns
                        // null.
                        var key = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).Where(x => x != null).FirstOrDefault();
                        if (key == null)
                        {
                            key = new EntryKey() { EntryType = EntryType.Task, EntryID = item.EntryID, Subject = item.Subject, Email = email };
                        }
                        // The Tag decides the span from StartDate. "1" to "6" pass that many hours
                        // as a TimeSpan, "day" passes the integer 1, "fromstart" ends at
                        // DateTime.Now, and "fromstarttodue" ends at DueDate. For example, Tag "3"
                        // passes TimeSpan.FromHours(3). Any other Tag submits nothing for the
                        // task.
                        if (sender.Tag == "1")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(1), client);
                        }
                        else if (sender.Tag == "2")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(2), client);
                        }
                        else if (sender.Tag == "3")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(3), client);
                        }
                        else if (sender.Tag == "4")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(4), client);
                        }
                        else if (sender.Tag == "5")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(5), client);
                        }
                        else if (sender.Tag == "6")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(6), client);
                        }
                        else if (sender.Tag == "day")
                        {
                            // Passes the integer 1, which selects a different SubmitTimeEntry
                            // overload than the TimeSpan and DateTime branches.
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), 1, client);
                        }
                        else if (sender.Tag == "fromstart")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), DateTime.Now, client);
                        }
                        else if (sender.Tag == "fromstarttodue")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(), client);
                        }
                    }
                    // Mails start at ReceivedTime. There is no "fromstarttodue" branch here, so
                    // that Tag submits nothing for mail items.
                    foreach (var item in selection.OfType<MailItem>())
                    {

                        var client = item.Companies ?? item.SenderName;
                        // Unlike the appointment and task loops, the sender's email is read
                        // without its own try/catch, so a failure here leaves the loop.
                        var email = item.Sender.GetAddressEntryEmail();

                        var key = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).Where(x => x != null).FirstOrDefault();
                        if (key == null)
                        {
                            key = new EntryKey() { EntryType = EntryType.Email, EntryID = item.EntryID, Subject = item.Subject, Email = email };
                        }

                        if (sender.Tag == "1")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(1), client);
                        }
                        else if (sender.Tag == "2")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(2), client);
                        }
                        else if (sender.Tag == "3")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(3), client);
                        }
                        else if (sender.Tag == "4")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(4), client);
                        }
                        else if (sender.Tag == "5")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(5), client);
                        }
                        else if (sender.Tag == "6")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(6), client);
                        }
                        else if (sender.Tag == "day")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), 1, client);
                        }
                        else if (sender.Tag == "fromstart")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now, client);
                        }
                    }
                }
            }, "SubmitToTimeSheet");
        }

        /// <summary>
        /// Switches Outlook to the folder list. The MyWork folder is selected only when a
        /// connection exists. The call then blocks for one second before activating the "AddinTab"
        /// ribbon tab.
        /// </summary>
        public void Handle(ShowMyAssigneeFolderRequest message)
        {
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleFolderList);
            if (OlConnection != null)
            {
                OlApplicationWrapper.SelectFolder(OlConnection.Store.RootFolder.MyWork);
            }
            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                Thread.Sleep(1000);

                this.RibbonUi.ActivateTab("AddinTab");

            }, "Handle(ShowMyAssigneeFolderRequest)", false);
        }

        public void OpenPane(IRibbonControl sender, bool pressed)
        {
            // Delegates to OpenPaneCore inside the reporting wrapper.
            _logger.DoWithReport(() => OpenPaneCore(sender, pressed), "OpenPane");
        }

        /// <summary>
        /// Returns false until ProductInfo.Current is set; after that the answer comes from
        /// IsTaskPaneOpenedCore through the non-critical wrapper.
        /// </summary>
        public bool IsTaskPaneOpened(IRibbonControl control)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }
            return _logger.DoAndHandleAsNonCriticalException(IsTaskPaneOpenedCore, "IsTaskPaneOpened", false);
        }

        public bool IsPaneChecked(IRibbonControl control)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }
            return _logger.DoAndHandleAsNonCriticalException(() =>
            {
                // Uses the same "IsPaneChecked" settings key that TogglePaneOption writes, so the
                // checkbox shows the last saved value.
                var settings = SettingsManager.LoadSettings<PanesSettings>("IsPaneChecked");
                // control.Tag must name a bool property of PanesSettings, read by reflection; a
                // Tag naming no such property throws inside the wrapped lambda.
                return (bool)settings.GetType().GetProperty(control.Tag).GetValue(settings);
            }, "IsPaneChecked", false);
        }

        /// <summary>
        /// Shows or hides the pane named by Tag first, then saves the new state under the same
        /// property name. The two steps run in separate wrappers.
        /// </summary>
        public void TogglePaneOption(IRibbonControl sender, bool pressed)
        {
            _logger.DoWithReport(() => SetPaneVisible(sender.Tag, pressed), "TogglePaneOption");

            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                SettingsManager.LoadSettings<PanesSettings>("IsPaneChecked").SetPropertyByName(sender.Tag, pressed);
                SettingsManager.Save();
            }, "TogglePaneOption", false);
        }

        /// <summary>
        /// Returns "[loading...]" until ProductInfo.Current is set. Otherwise it looks up labelId,
        /// then tag when that lookup is null or empty, and finally falls back to labelId itself.
        /// </summary>
        public override string GetLabelText(string labelId, string tag = null)
        {
            if (ProductInfo.Current == null)
            {
                return "[loading...]";
            }

            var text = OlResx.ResourceManager.GetObject(labelId)?.ToString();
            if (text.IsNullOrEmpty() && tag != null)
            {
                var tagText = OlResx.ResourceManager.GetObject(tag)?.ToString();
                // The warning is logged whenever the labelId lookup fails and a tag is given, even
                // if the tag lookup then succeeds.
                _logger?.Warn($"{labelId} or {tag} ribbon label not found.");
                text = tagText;
            }

            // For example, an unknown labelId "X" with tag null returns "X". A resource that
            // exists but is empty with tag null returns "", because ?? replaces only null.
            return text ?? labelId ?? "";
        } 

        /// <summary>
        /// Clears the typed ID and invalidates the menu, so the ribbon re-reads the empty text and
        /// the search button state.
        /// </summary>
        private void CleanFindById()
        {
            _findText = String.Empty; 
            InvalidateFolderContextMenu();
        }
        public void findByID_OnChange(IRibbonControl sender, string value)
        {
            // Blank or whitespace input is ignored and the previous _findText is kept.
            if (String.IsNullOrWhiteSpace(value))
            {
                return;
            }
            // Trims before storing, so "  123 " is stored as "123" and parses as 123 in findByID;
            // the search starts at once.
            _findText = value.Trim();
            findByID(sender);
        }

        public Boolean getSearchButtonEnabled(IRibbonControl sender)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }
            return _logger.DoAndHandleAsCriticalException(() =>
            {
                // Enabled only while configured and while no find task is running, so the button
                // stays disabled until the continuation in findByID clears _findTask.
                return AddinIsConfigured(sender) && _findTask == null;
            }, "getSearchButtonEnabled", false, false);
        }

        public String getSearchButtonSupertip(IRibbonControl sender)
        {
            if (ProductInfo.Current == null)
            {
                return "";
            }
            return _logger.DoAndHandleAsCriticalException(() =>
            {
                // Shows the find tooltip when configured, otherwise the not-configured text.
                return AddinIsConfigured(sender) ? Resources.MenuFindTask_Supertip : Resources.MenuNotConfigured;
            }, "getSearchButtonSupertip", false, false);
        }

        public void findByID(IRibbonControl sender)
        {
            _logger.DoAndHandleAsCriticalException(() =>
            {
                // Skips only a repeat of the text already being searched; a different text starts
                // a new search even while _findTask is set.
                if (_findTask != null && _findText == _findingText)
                {
                    return;
                }

                // Tracked before parsing, so non-numeric input is counted too.
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.FindTaskByID);

                int findNum;

                // Non-numeric text, such as "abc", clears the box and starts no search.
                if (!Int32.TryParse(_findText, out findNum))
                {
                    CleanFindById();
                    return;
                }
                _logger.DoWithWaitCursor(() =>
                {
                    _findingText = _findText;

                    // On a background thread it first tries local Outlook tasks. If none match, it
                    // looks in the ActivityNames cache by string ID, and on a hit it loads the
                    // activity details and publishes ShowActivityEvent. Every outcome clears the
                    // box.
                    _findTask = Task.Run(async () =>
                    {
                        // Only the first task returned for the number is displayed.
                        var task = OlConnection.Tasks.Get(findNum)?.FirstOrDefault();
                        if (task != null)
                        {
                            task.Display();
                            CleanFindById();
                            return;
                        }
                        var taskFromCache = await (await _connection()).Cache.ActivityNames.TryGetById(findNum.ToStringId());

                        // A missing cache entry and an entry with an empty ID are both treated as
                        // not found.
                        if (taskFromCache == null || taskFromCache.Id.IsEmptyId())
                        {
                            // Shows the not-found message built from the typed text, then clears
                            // the box.
                            MessageBox.Show(
                                String.Format(
                                    OlResx.DisplayRequest_NotFoundById,
                                    _findText,
                                    OlResx.DisplayRequest_NotFoundById_Title,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation));

                            CleanFindById();
                            return;
                        }

                        var details = await (await _connection()).Ui.GetActivityDetails(taskFromCache.Id);

                        PublishEvent(new ShowActivityEvent { Activity = details.Activity });
                        CleanFindById();
                    });

                    // Invalidates after _findTask is assigned, so the ribbon re-queries and sees
                    // the search button as disabled.
                    InvalidateFolderContextMenu();

                    // The continuation runs on any completion, including a fault, and resets the
                    // find state so the button enables again.
                    _findTask.ContinueWith(o =>
                    {
                        _findTask = null;
                        _findingText = null;
                        InvalidateFolderContextMenu();
                    });
                });
            }, "findByID", false, false);
        }

        public string findByID_GetText(IRibbonControl sender)
        {
            // Ribbon getText callback: it is empty after CleanFindById, and the constructor makes
            // it empty rather than null at start.
            return _findText;
        }

        public void FullReSync(IRibbonControl control)
        {
            // When settings are not configured it shows the settings view and skips the resync.
            _logger.DoWithTiming(async () =>
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.FullReSync);
                if (Settings.IsNotConfigured)
                {
                    PublishEvent(new ShowSettingsEvent());
                    return;
                }

                // Both project-name caches are invalidated and awaited before FullReSyncRequest is
                // published.
                await (await _connection()).Cache.ProjectsNames.InvalidateCache();
                await (await _connection()).Cache.VisibleProjectsNames.InvalidateCache();
                // The request goes out on a background thread, so this callback does not wait for
                // the resync itself.
                EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
            }, "FullReSync");
        }

        public void OpenTimeSheet(IRibbonControl control)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OpenTimeSheet);

            // Opens the time sheet by publishing an event rather than opening a window directly.
            PublishEvent(new ShowEpTimeSheetWindowEvent());
        }

        public void Handle(AppInitialized message)
        {
            // Invalidation makes the ribbon call its getters again after the initialization
            // message arrives.
            InvalidateFolderContextMenu();
        }

        /// <summary>
        /// Starts in the Synced state with an empty search text.
        /// </summary>
        protected ServiceRibbonViewModelBase()
        {
            _sync = SyncStatus.Synced;
            _findText = String.Empty;
        }

        private void RefreshFolderContextMenu()
        {
            // Only forwards to InvalidateFolderContextMenu.
            InvalidateFolderContextMenu();
        }

        private stdole.IPictureDisp GetNewTaskImage()
        {
            // Converts Outlook's built-in "NewTask" image to an IPictureDisp for the ribbon; the
            // bitmap is disposed once the conversion returns.
            using (var bitmap = OlApplicationWrapper.GetImageMso("NewTask"))
            {
                return bitmap.ToPictureDisp();
            }
        }

        private void StartSync()
        {
            // Like FullReSync, an unconfigured add-in opens settings instead of syncing.
            if (Settings.IsNotConfigured)
            {
                PublishEvent(new ShowSettingsEvent());
                return;
            }

            // A new SyncProgress goes with every request, so each sync gets its own progress
            // object.
            var progress = new SyncProgress();

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.SyncAppointments);

            EventAggregator.PublishOnBackgroundThread(new SyncRequest(progress));
        }

        private void NavigateToMail()
        {
            // Switches the active explorer to the Mail module.
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleMail);
        }

        /// <summary>
        /// Publishes one Message request per selected task, then one per mail, each carrying the
        /// item's plain Body. A null selection publishes nothing, and the selection is disposed
        /// afterwards.
        /// </summary>
        private void CopySelectionAsMessage()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.GetHTMLSelection);

            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                if (selection != null)
                {


                    foreach (var task in selection.TaskItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                        {
                            Message = task.Body
                        });
                    }
                    foreach (var mail in selection.MailItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                        {
                            Message = mail.Body
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Publishes one Project request per selected item, in this order: tasks, mails, notes,
        /// appointments. Context carries the Outlook item itself.
        /// </summary>
        private void CreateProjectFromSelection()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CreateProjectFromItem);

            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                if (selection != null)
                {


                    foreach (var task in selection.TaskItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {

                            Title = (task as dynamic).Subject,
                            Message = (task as dynamic).Body,
                            Context = task
                        });
                    }
                    foreach (var mail in selection.MailItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {

                            Title = (mail as MailItem)?.Subject,
                            Message = ((mail as dynamic).HTMLBody as string).CleanupHtml(),
                            Context = mail
                        });
                    }

                    foreach (var note in selection.NoteItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {

                            Title = null,
                            Message = ((note as NoteItem)?.Body).CleanupHtml(),
                            Context = note
                        });
                    }

                    foreach (var appoMailItem in selection.AppoitmentsItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {

                            Title = (appoMailItem as dynamic).Subject,
                            Message = ((appoMailItem as dynamic).Body as string).CleanupHtml(),
                            Context = appoMailItem
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Builds the same requests as CreateProjectFromSelection with the CrmCase type, in the
        /// same item order, but records no telemetry.
        /// </summary>
        private void CreateCrmCaseFromSelection()
        {
            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                if (selection != null)
                {


                    foreach (var item in selection.TaskItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = (item as dynamic).Subject,
                            Message = (item as dynamic).Body,
                            Context = item
                        });
                    }
                    foreach (var item in selection.MailItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {

                            Title = (item as MailItem)?.Subject,
                            Message = ((item as dynamic).HTMLBody as string).CleanupHtml(),
                            Context = item
                        });
                    }

                    foreach (var item in selection.NoteItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {

                            Title = null,
                            Message = ((item as NoteItem)?.Body).CleanupHtml(),
                            Context = item
                        });
                    }

                    foreach (var item in selection.AppoitmentsItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {

                            Title = (item as dynamic).Subject,
                            Message = ((item as dynamic).Body as string).CleanupHtml(),
                            Context = item
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Opens the URL only for task items that pass AddinItemsFilter and whose adapter yields a
        /// non-empty TaskId; other items are skipped.
        /// </summary>
        private void OpenSelectedAssigneeTasks()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OpenEPAssignee);

            using (var selection = OlApplicationWrapper.GetActiveExplorerSelection())
            {
                selection.TaskItems.ToList().ForEach(o =>
                {
                    if (AddinItemsFilter.IsValidItem(o))
                    {
                        // The adapter's TaskId and TaskKey are what the URL service uses to open
                        // the task.
                        var adapter = new TaskAdapter(o, false);
                        if (adapter.TaskId.IsNotEmptyId())
                        {
                            this._urlService.OpenTask(adapter.TaskId, adapter.TaskKey);
                        }
                    }
                });
            }
        }
    }
}
