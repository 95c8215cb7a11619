/*
 * Handles the Outlook add-in's ribbon commands. These copy selected Outlook items into
 * copy-and-display requests, open linked tasks or projects in the browser, submit time entries,
 * toggle panes and options, search by numeric ID and trigger a full resync. Most handlers publish
 * events through the event aggregator instead of doing the work themselves. Handlers that read the
 * active explorer selection dispose it in a finally block. The find-by-ID controls share
 * _findText, _findingText and _findTask: a non-null _findTask disables the search button until the
 * search's continuation clears it and refreshes the folder context menu.
 */
namespace Evtalix.Office.Outlook.Ui
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using Office.Common;

    using NLog;

    using Evtalix.EasyProjects.Ui;
    using Evtalix.EasyProjects.Ui.Contracts;
    using Evtalix.Framework;
    using Evtalix.Services;
    using Evtalix.TimeTracker.Ui;
    using Evtalix.TimeTracker.Ui.Model;
    using Caliburn.Micro;
    using Evtalix.Framework.Extensions;
    using Framework.Events;
    using Evtalix.Framework.Licensing;
    using Evtalix.EasyProjects.Ui.Events;
    using Evtalix.Office.Outlook.Adapters;
    using Evtalix.Office.Outlook.Events;
    using Evtalix.Framework.Settings;
    using Evtalix.Framework.Ui;
    using Evtalix.Framework.Ui.Dialogs;
    using Evtalix.Framework.Ui.Events;
    using Evtalix.Office.Outlook.Extensions;
    using Evtalix.Common;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using Model;
    using stdole;

    using DateTime = System.DateTime;

    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase
        , IHandle<SettingChanged<ClientSettings>>
        , IHandle<SyncServiceProgressInfo>
        , IHandle<ShowMyAssigneeFolderRequest>
        , IHandle<AppInitialized>
    {
        /// <summary>
        /// Takes Outlook's built-in "NewTask" image and converts it to the picture type the ribbon
        /// uses for the sync button icon.
        /// </summary>
        private IPictureDisp GetSyncButtonImage()
        {
            return OlApplicationWrapper
                .GetImageMso("NewTask")
                .ToPictureDisp();
        }

        private void OnSyncButton()
        {
            // When the add-in is not configured, the settings view is shown instead, and neither
            // telemetry nor a sync request is sent.
            if (this.Settings.IsNotConfigured)
            {
                this.PublishEvent(new ShowSettingsEvent());
                return;
            }

            // Each click gets a fresh SyncProgress, which travels inside the request so the
            // handler can report progress for this run.
            var progress = new SyncProgress();

            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OL_SYNC);
            // Publishing on a background thread hands the sync off so the ribbon callback can
            // return without waiting for it.
            this.EventAggregator.PublishOnBackgroundThread(new SyncRequest(progress));

        }

        private void OnOpenOutlookMailButton()
        {
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleMail);
        }

        private void OnCopyMessage()
        {
            // Publishes one Message-type request per selected task item and mail item, carrying
            // only the body text; notes and appointments are not copied by this command.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OL_COPY_TO_CLIPBOARD_MESSAGE);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                if (selection != null)
                {
                    foreach (var item in selection.TaskItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                            {
                                Message = item.Body
                            });
                    }

                    // Mail items contribute their plain Body here, while the project and case
                    // commands use the cleaned HTMLBody.
                    foreach (var item in selection.MailItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Message)
                        {
                            Message = item.Body
                        });
                    }
                }
            }
            finally
            {
                // The selection wrapper is released even when publishing throws; a null selection
                // means nothing was iterated.
                if (selection != null)
                {
                    selection.Dispose();
                }
            }
        }
        private void OnCopyProject()
        {
            // Publishes one Project-type request per selected task, mail, note and appointment
            // item, in that order by kind. Context carries the Outlook item itself so the receiver
            // can reach the source item, not just its text.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OL_COPY_TO_CLIPBOARD_PROJECT);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                if (selection != null)
                {
                    foreach (var item in selection.TaskItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                            {
                                Title = item.Subject,
                                Message = item.Body,
                                Context = item
                            });
                    }

                    // Mail bodies come from HTMLBody passed through CleanupHtml, so the request
                    // gets the cleaned form of the HTML body rather than Outlook's plain-text
                    // Body.
                    foreach (var item in selection.MailItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                            {
                                Title = item.Subject,
                                Message = item.HTMLBody.CleanupHtml(),
                                Context = item
                            });
                    }

                    // Note items have no Title set, so their request holds only the cleaned body
                    // and the item.
                    foreach (var item in selection.NoteItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                            {
                                Message = item.Body.CleanupHtml(),
                                Context = item
                            });
                    }

                    foreach (var item in selection.AppoitmentsItems)
                    {
                        this.PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                            {
                                Title = item.Subject,
                                Message = item.Body.CleanupHtml(),
                                Context = item
                            });
                    }

                }
            }
            finally
            {
                // Disposed in finally so the selection wrapper is released on both normal exit and
                // exceptions.
                if (selection != null)
                {
                    selection.Dispose();
                }
            }
        }

        private void OnCopyCase()
        {
            // Mirrors OnCopyProject item for item but uses the CrmCase request type, and records
            // no telemetry page view.
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                if (selection != null)
                {
                    foreach (var item in selection.TaskItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                            {
                                Title = item.Subject,
                                Message = item.Body,
                                Context = item
                            });
                    }

                    foreach (var item in selection.MailItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                            {
                                Title = item.Subject,
                                Message = item.HTMLBody.CleanupHtml(),
                                Context = item
                            });
                    }

                    foreach (var item in selection.NoteItems)
                    {
                        PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                            {
                                Message = item.Body.CleanupHtml(),
                                Context = item
                            });
                    }

                    foreach (var item in selection.AppoitmentsItems)
                    {
                        this.PublishEvent(
                            new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                            {
                                Title = item.Subject,
                                Message = item.Body.CleanupHtml(),
                                Context = item
                            });
                    }

                }
            }
            finally
            {
                // Same disposal rule as the other copy commands.
                if (selection != null)
                {
                    selection.Dispose();
                }
            }
        }

        private void OnOpenInBrowser()
        {
            // Opens the web page of each selected task item that TaskAdapter accepts; items whose
            // TaskId is empty are skipped, and non-task items in the selection are ignored.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OL_REDIRECT_TASK_TO_URL);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                // ToList materializes the task items before the loop runs, so the URL calls work
                // over a fixed list.
                selection.TaskItems.ToList().ForEach(o =>
                {
                    if (TaskAdapter.IsValidItem(o))
                    {
                        var adapter = new TaskAdapter(o, false);
                        if (adapter.TaskId.IsNotEmptyId())
                        {
                            _urlService.OpenTask(adapter.TaskId);
                        }
                    }
                });
            }
            finally
            {
                if (selection != null)
                {
                    selection.Dispose();
                }
            }
        }
        /// <summary>
        /// Single-item form of the browser command: same validity and empty-ID checks, but no
        /// telemetry and no selection to dispose.
        /// </summary>
        private void OnOpenInBrowser(TaskItem o)
        {
            if (TaskAdapter.IsValidItem(o))
            {
                var adapter = new TaskAdapter(o, false);
                if (adapter.TaskId.IsNotEmptyId())
                {
                    _urlService.OpenTask(adapter.TaskId);
                }
            }
        }
        private void OnOpenProjectInBrowser()
        {
            // Project counterpart of OnOpenInBrowser: each valid selected task opens its project
            // page, and tasks with an empty ProjectId are skipped.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OL_REDIRECT_TASK_TO_PROJECT_URL);

            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                selection.TaskItems.ToList().ForEach(o =>
                {
                    if (TaskAdapter.IsValidItem(o))
                    {
                        var adapter = new TaskAdapter(o, false);
                        if (adapter.ProjectId.IsNotEmptyId())
                        {
                            _urlService.OpenProject(adapter.ProjectId);
                        }
                    }
                });
            }
            finally
            {
                if (selection != null)
                {
                    selection.Dispose();
                }
            }
        }

        /// <summary>
        /// Single-item form of the project command, with the same checks as the selection version.
        /// </summary>
        private void OnOpenProjectInBrowser(TaskItem o)
        {
            if (TaskAdapter.IsValidItem(o))
            {
                var adapter = new TaskAdapter(o, false);
                if (adapter.ProjectId.IsNotEmptyId())
                {
                    _urlService.OpenProject(adapter.ProjectId);
                }
            }
        }

        /// <summary>
        /// True only when product info is loaded, settings exist and the settings report being
        /// configured; any null makes it false without throwing.
        /// </summary>
        private bool IsAddinConfigured()
        {
            return ProductInfo.Current != null && Settings != null && !Settings.IsNotConfigured;
        }

        private bool IsEasyCrmEnabled()
        {
            // Non-Redmine products always report false, and no connection is made for them.
            if (!ProductInfo.Current.IsRedmine)
            {
                return false;
            }

            // Once the background lookup has stored a value, it is returned directly on later
            // calls.
            if (EasyCrmEnabled.HasValue)
            {
                return EasyCrmEnabled.Value;
            }

            // Until the value is known, the lookup is started without awaiting it and false is
            // returned, so the first calls report CRM as disabled. Each call made before
            // EasyCrmEnabled is set starts its own lookup.
            Task.Run(async () =>
            {
                var connection = await _connection.Invoke();
                EasyCrmEnabled = connection.Metadata.EasyCRMSupported;
            });
            return false;
        }

        public void SubmitToTimeSheet(IRibbonControl sender)
        {
            // Submits time entries for the appointments, tasks and mails in the ribbon's context
            // selection, with sender.Tag choosing the duration. The whole body runs under
            // DoWithReport, which is passed the logger and the method name.
            ReportABugListenerExt.DoWithReport(_logger, async () =>
            {

                // When the ribbon context is not an Outlook Selection or is empty, the click does
                // nothing.
                var selection = sender.Context as Selection;

                if (selection != null && selection.Count >= 1)
                {
                    // The entry key providers and the store are resolved once per click and reused
                    // for every item.
                    var entryKeyProviders = IoC.GetAll<IEntryKeyProvider>().ToList();
                    var store = IoC.Get<TimeTrackerStore>();

                    // Appointments always use their own Start and End, whatever the Tag, and their
                    // comment is Companies, or Organizer when Companies is null.
                    foreach (var item in selection.OfType<AppointmentItem>())
                    {
                        var email = "";
                        // Reading SendUsingAccount can throw for a COM item. The error is logged
                        // and email keeps "", while a null account gives null through the
                        // null-conditional.
                        try
                        {
                            email = item.SendUsingAccount?.SmtpAddress;
                        }
                        catch (Exception exc)
                        {
                            this._logger.Error(exc, "An error while get SendUsingAccount");
                        }
                        // Appointment keys are always built directly from the item; the entry key
                        // providers are not asked.
                        var key = new EntryKey()
                        {
                            EntryType = EntryType.CalendarItem,
                            EntryID = item.EntryID,
                            Subject = item.Subject,
                            Email = email
                        };

                        await store.SubmitTimeEntry(key, item.Start.WrapOutlookDateTime(), item.End.WrapOutlookDateTime(), item.Companies ?? item.Organizer);
                    }

                    foreach (var item in selection.OfType<TaskItem>())
                    {
                        // The comment falls back to Owner only when Companies is null; an empty
                        // Companies string is kept as is.
                        var comments = item.Companies ?? item.Owner;
                        var email = "";
                        try
                        {
                            email = item.SendUsingAccount?.SmtpAddress;
                        }
                        catch (Exception exc)
                        {
                            this._logger.Error(exc, "An error while get SendUsingAccount");
                        }
                        // The first provider that returns a non-null key wins, so the order in
                        // which IoC.GetAll returns providers decides. When all return null, a
                        // TaskItem key is built from the item's own fields.
                        var key = entryKeyProviders
                            .Select(x => x.GetKeyFromItem(item))
                            .FirstOrDefault(x => x != null);

                        if (key == null)
                        {
                            key = new EntryKey()
                            {
                                EntryType = EntryType.TaskItem,
                                EntryID = item.EntryID,
                                Subject = item.Subject,
                                Email = email
                            };
                        }

                        // Tags "1" to "6" submit that many hours from StartDate, e.g. Tag "3" with
                        // a 09:00 start gives a three-hour entry from 09:00. Any tag outside the
                        // listed ones submits nothing for the task.
                        if (sender.Tag == "1")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(1), comments);
                        }
                        else if (sender.Tag == "2")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(2), comments);
                        }
                        else if (sender.Tag == "3")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(3), comments);
                        }
                        else if (sender.Tag == "4")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(4), comments);
                        }
                        else if (sender.Tag == "5")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(5), comments);
                        }
                        else if (sender.Tag == "6")
                        {
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(6), comments);
                        }
                        else if (sender.Tag == "day")
                        {
                            // The "day" option passes the integer 1, which selects a different
                            // SubmitTimeEntry overload from the TimeSpan ones; the store decides
                            // its meaning.
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), 1, comments);
                        }
                        else if (sender.Tag == "fromstart")
                        {
                            // "fromstart" spans from the task's StartDate to the current local
                            // time.
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), DateTime.Now, comments);
                        }
                        else if (sender.Tag == "fromstarttodue")
                        {
                            // "fromstarttodue" spans StartDate to DueDate. Only tasks have this
                            // branch, so the same tag submits nothing for mail items.
                            await store.SubmitTimeEntry(key, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(), comments);
                        }
                    }

                    foreach (var item in selection.OfType<MailItem>())
                    {
                        // The mail's email comes from its Sender address entry, and the comment
                        // falls back to SenderName when Companies is null.
                        var email = OutlookExtensions.GetAddressEntryEmail(item.Sender);

                        var comments = item.Companies ?? item.SenderName;
                        // Same rule as for tasks: the first non-null provider key wins, otherwise
                        // a MailItem key is built from the mail's EntryID, Subject and sender
                        // email.
                        var key = entryKeyProviders
                            .Select(x => x.GetKeyFromItem(item))
                            .FirstOrDefault(x => x != null);

                        if (key == null)
                        {
                            key = new EntryKey()
                            {
                                EntryType = EntryType.MailItem,
                                EntryID = item.EntryID,
                                Subject = item.Subject,
                                Email = email
                            };
                        }

                        // Mail entries are anchored at ReceivedTime instead of a start date; the
                        // duration tags mean the same as for tasks.
                        if (sender.Tag == "1")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(1), comments);
                        }
                        else if (sender.Tag == "2")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(2), comments);
                        }
                        else if (sender.Tag == "3")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(3), comments);
                        }
                        else if (sender.Tag == "4")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(4), comments);
                        }
                        else if (sender.Tag == "5")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(5), comments);
                        }
                        else if (sender.Tag == "6")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(6), comments);
                        }
                        else if (sender.Tag == "day")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), 1, comments);
                        }
                        else if (sender.Tag == "fromstart")
                        {
                            await store.SubmitTimeEntry(key, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now, comments);
                        }
                    }
                }
            }, "SubmitToTimeSheet");
        }

        public void Handle(ShowMyAssigneeFolderRequest message)
        {
            // Switches Outlook to the folder list and, when a connection exists, selects the
            // MyWork folder under the store's root.
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleFolderList);

            if (OlConnection != null)
            {
                OlApplicationWrapper.SelectFolder(OlConnection.Store.RootFolder.MyWork);
            }
            // The tab activation runs one second after folder selection and sleeps on the calling
            // thread. A failure there is logged as non-critical and does not undo the navigation.
            ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger, () =>
            {
                System.Threading.Thread.Sleep(1000);
                RibbonUi.ActivateTab("AddinTab");

            }, nameof(Handle) + "(ShowMyAssigneeFolderRequest)");
        }

        #region Taskpane control

        public void OpenPane(IRibbonControl sender, bool pressed)
        {
            // The tag is passed to both the pane and the popup controllers when they exist.
            // InvalidateUi afterwards makes the ribbon re-read pressed state through
            // IsTaskPaneOpened.
            ReportABugListenerExt.DoWithReport(_logger, () =>
            {
                Log.Debug("OpenPane(tag={0}, pressed={1})", sender.Tag, pressed);
                if (PanesController != null)
                {
                    PanesController.ToggleTaskpane(sender.Tag);
                }

                if (PopupMenusController != null)
                {
                    PopupMenusController.TogglePopup(sender.Tag, pressed);
                }

                InvalidateUi();

            }, nameof(OpenPane));
        }


        /// <summary>
        /// Return whether a taskpane is currently displayed.
        /// </summary>
        public bool IsTaskPaneOpened(IRibbonControl control)
        {
            // Before product info is loaded, every pane reports closed.
            if (ProductInfo.Current != null)
            {
                return ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger, () =>
                {
                    // The pane controller is checked first; when it exists its answer is final,
                    // and the popup controller is not consulted.
                    if (PanesController != null)
                    {
                        return PanesController.IsTaskPaneOpen(control.Tag);
                    }

                    if (PopupMenusController != null)
                    {
                        return PopupMenusController.IsPopupOpen(control.Tag);
                    }
                    return false;
                }, nameof(IsTaskPaneOpened));
            }
            return false;
        }

        #endregion

        #region Options menu

        public bool IsPaneChecked(IRibbonControl control)
        {
            // Before product info is loaded, every option reports unchecked.
            if (ProductInfo.Current != null)
            {
                return ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger, () =>
                {
                    var settings = SettingsManager.LoadSettings<PanesSettings>(nameof(IsPaneChecked));
                    // The control's Tag is used as a property name on PanesSettings and read by
                    // reflection. A tag naming no property, or a non-bool property, throws into
                    // the non-critical handler.
                    return (bool)settings.GetType().GetProperty(control.Tag).GetValue(settings);
                }, nameof(IsPaneChecked));
            }
            return false;
        }

        public void TogglePaneOption(IRibbonControl sender, bool pressed)
        {
            // Forwards the option's tag and pressed state to the pane controller; with no
            // controller, only the ribbon refresh happens.
            ReportABugListenerExt.DoWithReport(_logger, () =>
            {
                Log.Debug("TogglePaneOption(tag={0}, pressed={1})", sender.Tag, pressed);
                if (PanesController != null)
                {
                    PanesController.TogglePaneOption(sender.Tag, pressed);
                }
            }, nameof(TogglePaneOption));
            // The refresh runs in its own guard, so the ribbon is re-queried even if the toggle
            // above failed.
            ExecuteExtensions.DoAndHandleAsNonCriticalException(_logger, () => this.InvalidateUi(), nameof(TogglePaneOption));
        }

        #endregion

        public override string GetLabelText(string labelId)
        {
            // Until product info is loaded, every label shows the placeholder text.
            if (ProductInfo.Current == null)
            {
                return "[loading...]";
            }
            // Looks the id up in the Outlook resources. An unknown id such as "btnX" falls back to
            // "btnX" itself, and a null id gives "".
            return Properties.OlResx.ResourceManager.GetObject(labelId)?.ToString() ?? labelId ?? "";
        }

        protected ServiceRibbonViewModelBase()
        {
            // Starts in the synced state with empty search text, so findByID_GetText returns ""
            // rather than null before any search.
            this._sync = SyncStatus.Synced;
            this._findText = string.Empty;
        }

        #region findByID

        /// <summary>
        /// Empties the search text and invalidates the folder context menu so the ribbon re-reads
        /// the box text and the button's enabled state.
        /// </summary>
        private void CleanFindById()
        {
            _findText = string.Empty;
            InvalidateFolderContextMenu();
        }

        public void findByID_OnChange(IRibbonControl sender, string value)
        {
            // Blank input is ignored and keeps the previous text.
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            // Input is trimmed before it is stored and searched, e.g. " 42 " becomes "42"; the
            // search starts at once.
            _findText = value.Trim();

            findByID(sender);
        }

        public bool getSearchButtonEnabled(IRibbonControl sender)
        {
            if (ProductInfo.Current != null)
            {
                // The button is enabled only while the add-in is configured and no search task is
                // running.
                return ExecuteExtensions.DoAndHandleAsCriticalException(_logger, () => this.AddinIsConfigured(sender) && this._findTask == null, nameof(getSearchButtonEnabled), false);
            }
            return false;
        }

        public string getSearchButtonSupertip(IRibbonControl sender)
        {
            if (ProductInfo.Current != null)
            {
                // The supertip is built by HandleRibbon from the current search text.
                return ExecuteExtensions.DoAndHandleAsCriticalException(_logger, () => HandleRibbon(sender, _findText, string.Empty), nameof(getSearchButtonSupertip), false);
            }
            return "";
        }

        public void findByID(IRibbonControl sender)
        {
            ExecuteExtensions.DoAndHandleAsCriticalException(_logger, () =>
            {

                // A second request for the text already being searched is dropped. A different
                // text goes ahead even while a search runs and replaces _findTask.
                if (_findTask != null && _findText == _findingText)
                {
                    return; // skip
                }

                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OL_SEARCH_BY_ID);

                int findNum;
                // Only whole numbers are searched: "42" proceeds, while "abc" or "4.2" clears the
                // box and does nothing else.
                if (!int.TryParse(_findText, out findNum))
                {
                    CleanFindById();
                    return;
                }

                // Task.Run returns as soon as the search is queued, so the wait cursor covers only
                // its launch, not the lookup itself.
                ExecuteExtensions.DoWithWaitCursor(_logger, () =>
                {
                    // Records the text under search so a repeated request for it can be recognised
                    // above.
                    _findingText = _findText;
                    _findTask = Task.Run(async () =>
                    {
                        // mapping entry
                        var myAssigneeFolderEntries = OlConnection.Tasks.Get(findNum);
                        // Items already in the local Outlook task folder are opened first, without
                        // asking the server.
                        var firstEntry = myAssigneeFolderEntries?.FirstOrDefault();

                        if (firstEntry != null)
                        {
                            firstEntry.Display();
                            CleanFindById();
                        }
                        else
                        {
                            // With no local match, the connection's activity-name cache is looked
                            // up by the same number.
                            var connection = await _connection.Invoke();
                            // empty id = not found
                            var taskFromCache = await connection.Cache.ActivityNames.TryGetById(findNum);
                            if (taskFromCache != null && taskFromCache.Id.IsNotEmptyId())
                            {
                                // The full activity is fetched by the cached Id and shown through
                                // a published ShowActivityEvent.
                                var response = await connection.Ui.GetActivityDetails.Invoke(taskFromCache.Id);
                                PublishEvent(new ShowActivityEvent { Activity = response.Activity });
                                CleanFindById();
                            }
                            else
                            {
                                // Every outcome clears the box, including the not-found warning,
                                // which shows the searched text.
                                MessageBox.Show(string.Format(Properties.OlResx.DisplayRequest_NotFoundById, _findText), Properties.OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                                CleanFindById();
                            }
                        }
                    });
                    // Refreshing right after the task starts lets the ribbon see a non-null
                    // _findTask and disable the search button.
                    InvalidateFolderContextMenu();

                    // The continuation runs whether the search finished, faulted or was cancelled.
                    // It resets the shared search state and refreshes the menu so the button
                    // becomes enabled again.
                    _findTask.ContinueWith(o =>
                    {
                        _findTask = null;
                        _findingText = null;
                        InvalidateFolderContextMenu();
                    });
                });

            }, nameof(findByID), false);
        }

        public string findByID_GetText(IRibbonControl sender)
        {
            return _findText;
        }

        #endregion

        public void FullReSync(IRibbonControl control)
        {
            ExecuteExtensions.DoWithTiming(_logger,  async () =>
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.KLIK_SYNC);
                // The telemetry view is recorded before the configuration check, so unlike
                // OnSyncButton it is counted even when only the settings view opens.
                if (Settings.IsNotConfigured)
                {
                    PublishEvent(new ShowSettingsEvent());
                    return;
                }

                var connection = await _connection.Invoke();
                // The project-name cache is invalidated before the resync request is published.
                await connection.Cache.ProjectsNames.InvalidateCache();

                EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
            }, nameof(FullReSync));
        }


        public void OpenTimeSheet(IRibbonControl control)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.KLIK_TIMESHEET);
            // Shows the time sheet window by publishing an event.
            PublishEvent(new ShowEpTimeSheetWindowEvent());
        }

        public void Handle(AppInitialized message)
        {
            // Refreshes the folder context menu once the application reports it is initialized.
            this.InvalidateFolderContextMenu();
        }
    }
}
