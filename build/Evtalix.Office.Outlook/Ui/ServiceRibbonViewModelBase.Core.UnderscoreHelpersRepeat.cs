/*
 * Ribbon callbacks for an Outlook add-in that act on the current Explorer selection or on the
 * control's Tag. They submit selected appointments, tasks and mails as time entries, open linked
 * tasks or projects by URL, and show or hide task panes. They also find an activity by its number,
 * and they publish sync, settings and copy-and-display requests through the event aggregator. The
 * find-by-ID controls share _findText, _findingText and _findTask: a running search disables the
 * search button until its continuation clears that state and invalidates the menu. Several getters
 * return fixed defaults while ProductInfo.Current is null.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Properties;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Caliburn.Micro;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using stdole;

namespace Evtalix.Office.Outlook.Ui
{
    [ComVisible(true)]
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase,
        IHandle<SettingChanged<ClientSettings>>,
        IHandle,
        IHandle<SyncServiceProgressInfo>,
        IHandle<ShowMyAssigneeFolderRequest>,
        IHandle<AppInitialized>
    {
        public void SubmitToTimeSheet(IRibbonControl sender)
        {
            // The lambda is async so that each SubmitToTimeSheet call is awaited in turn. Items
            // are handled by kind: appointments first, then tasks, then mails.
            _logger.DoWithReport(async () =>
            {
                // The ribbon context is only used if it is an Outlook Selection with at least one
                // item; any other context submits nothing.
                var selection = sender.Context as Selection;
                if (selection != null && selection.Count >= 1)
                {
                    // The providers are materialized once with ToList, so every task and mail in
                    // the loops below reuses the same list.
                    var entryKeyProviders = IoC.GetAll<IEntryKeyProvider>().ToList();
                    var store = IoC.Get<TimeTrackerStore>();

                    foreach (var item in selection.OfType<AppointmentItem>())
                    {
                        // Reading SendUsingAccount is wrapped because it can throw. On an error
                        // the email stays "", and if the account is null the ?. operator leaves it
                        // null.
                        var email = "";
                        try
                        {
                            email = item.SendUsingAccount?.SmtpAddress;
                        }
                        catch (System.Exception exc)
                        {
                            _logger.Error(exc, "An error while get SendUsingAccount");
                        }

                        // Appointments always get an Appointment key built from the item. The
                        // entry key providers are not consulted here.
                        var entry = new EntryKey
                        {
                            EntryType = EntryType.Appointment,
                            EntryID = item.EntryID,
                            Subject = item.Subject,
                            Email = email,
                        };

                        // Appointments ignore the control's Tag and submit their own Start to End
                        // span. The company falls back from Companies to the Organizer.
                        await store.SubmitTimeEntry(entry, item.Start.WrapOutlookDateTime(), item.End.WrapOutlookDateTime(),
                            item.Companies ?? item.Organizer);
                    }

                    foreach (var item in selection.OfType<TaskItem>())
                    {
                        // For tasks the company falls back from Companies to Owner.
                        var company = item.Companies ?? item.Owner;
                        var email = "";
                        try
                        {
                            email = item.SendUsingAccount?.SmtpAddress;
                        }
                        catch (System.Exception exc)
                        {
                            _logger.Error(exc, "An error while get SendUsingAccount");
                        }

                        // Each provider is asked in list order, and the first non-null key wins. A
                        // Task-type key built from the item is used only when every provider
                        // returns null.
                        var entry = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null);
                        if (entry == null)
                        {
                            entry = new EntryKey()
                            {
                                EntryType = EntryType.Task,
                                EntryID = item.EntryID,
                                Subject = item.Subject,
                                Email = email,
                            };
                        }

                        // The Tag picks the duration from the task's StartDate. For example, Tag
                        // "3" on a task starting at 09:00 submits 09:00 plus three hours. A tag
                        // with no matching branch submits nothing for that task.
                        if (sender.Tag == "1")
                        {
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(1), company);
                        }
                        else if (sender.Tag == "2")
                        {
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(2), company);
                        }
                        else if (sender.Tag == "3")
                        {
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(3), company);
                        }
                        else if (sender.Tag == "4")
                        {
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(4), company);
                        }
                        else if (sender.Tag == "5")
                        {
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(5), company);
                        }
                        else if (sender.Tag == "6")
                        {
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), TimeSpan.FromHours(6), company);
                        }
                        else if (sender.Tag == "day")
                        {
                            // "day" passes the number 1 instead of a TimeSpan, so a different
                            // SubmitTimeEntry overload handles it.
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), 1, company);
                        }
                        else if (sender.Tag == "fromstart")
                        {
                            // "fromstart" submits from StartDate up to the current local time.
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), DateTime.Now, company);
                        }
                        else if (sender.Tag == "fromstarttodue")
                        {
                            // "fromstarttodue" is the only tag that uses the task's DueDate as the
                            // end.
                            await store.SubmitTimeEntry(entry, item.StartDate.WrapOutlookDateTime(), item.DueDate.WrapOutlookDateTime(), company);
                        }
                    }


                    // Mails follow the same provider-then-fallback rule as tasks. Their start time
                    // is ReceivedTime, and the company falls back from Companies to SenderName.
                    foreach (var item in selection.OfType<MailItem>())
                    {
                        var company = item.Companies ?? item.SenderName;
                        // The sender address is read without a try block, unlike the
                        // SendUsingAccount reads above.
                        var email = item.Sender.GetAddressEntryEmail();
                        var entry = entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null);
                        if (entry == null)
                        {
                            entry = new EntryKey
                            {
                                EntryType = EntryType.Mail,
                                EntryID = item.EntryID,
                                Subject = item.Subject,
                                Email = email,
                            };
                        }

                        // Mails have no "fromstarttodue" branch, so that tag submits nothing for
                        // mail items.
                        if (sender.Tag == "1")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(1), company);
                        }
                        else if (sender.Tag == "2")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(2), company);
                        }
                        else if (sender.Tag == "3")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(3), company);
                        }
                        else if (sender.Tag == "4")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(4), company);
                        }
                        else if (sender.Tag == "5")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(5), company);
                        }
                        else if (sender.Tag == "6")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), TimeSpan.FromHours(6), company);
                        }
                        else if (sender.Tag == "day")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), 1, company);
                        }
                        else if (sender.Tag == "fromstart")
                        {
                            await store.SubmitTimeEntry(entry, item.ReceivedTime.WrapOutlookDateTime(), DateTime.Now, company);
                        }
                    }
                }
            }, nameof(SubmitToTimeSheet));
        }

        /// <summary>
        /// Supplies the ribbon image by converting Outlook's built-in "NewTask" image to an
        /// IPictureDisp.
        /// </summary>
        private IPictureDisp _outlookIcon()
        {
            return OlApplicationWrapper.GetImageMso("NewTask").ToPictureDisp();
        }
        /// <summary>
        /// When settings are not configured, the settings UI is requested instead of a sync.
        /// Otherwise a fresh SyncProgress travels with the SyncRequest, which is published on a
        /// background thread.
        /// </summary>
        private void _syncWithEasyProjects()
        {
            if (Settings.IsNotConfigured)
            {
                PublishEvent(new ShowSettingsEvent());
            }
            else
            {
                var progress = new SyncProgress();
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Outlook_Sync);
                EventAggregator.PublishOnBackgroundThread(new SyncRequest(progress));
            }
        }
        /// <summary>
        /// Switches the Outlook Explorer to the Mail module.
        /// </summary>
        private void _outlookManagement()
        {
            OlApplicationWrapper.NavigateTo(OlNavigationModuleType.olModuleMail);
        }
        /// <summary>
        /// Publishes one Message-type copy request per selected task, then per selected mail,
        /// carrying only the raw Body. The selection wrapper is disposed in finally, even if
        /// publishing throws.
        /// </summary>
        private void _addComplementsInfo()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Outlook_OptionsAddDescription);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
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
            finally
            {
                selection?.Dispose();
            }
        }
        /// <summary>
        /// Publishes Project-type copy requests for tasks, mails, notes and appointments, in that
        /// order, with the item as Context. Mail bodies come from HTMLBody passed through
        /// CleanupHtml, task bodies are passed as they are, and notes carry no Title.
        /// </summary>
        private void _addCommentsInfo()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Outlook_OptionsAddComment);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                if (selection != null)
                {
                    foreach (var task in selection.TaskItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Title = task.Subject,
                            Message = task.Body,
                            Context = task
                        });
                    }
                    foreach (var mail in selection.MailItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Title = mail.Subject,
                            Message = mail.HTMLBody.CleanupHtml(),
                            Context = mail
                        });
                    }
                    foreach (var note in selection.NoteItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Message = note.Body.CleanupHtml(),
                            Context = note
                        });
                    }
                    foreach (var appointment in selection.AppoitmentsItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.Project)
                        {
                            Title = appointment.Subject,
                            Message = appointment.Body.CleanupHtml(),
                            Context = appointment
                        });
                    }
                }
            }
            finally
            {
                selection?.Dispose();
            }
        }
        /// <summary>
        /// Same item order and field mapping as the comments handler, but with the CrmCase request
        /// type, and no telemetry page view is tracked.
        /// </summary>
        private void _addCaseInfo()
        {
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                if (selection != null)
                {
                    foreach (var task in selection.TaskItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = task.Subject,
                            Message = task.Body,
                            Context = task
                        });
                    }
                    foreach (var mail in selection.MailItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = mail.Subject,
                            Message = mail.HTMLBody.CleanupHtml(),
                            Context = mail
                        });
                    }
                    foreach (var note in selection.NoteItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Message = note.Body.CleanupHtml(),
                            Context = note
                        });
                    }
                    foreach (var appointment in selection.AppoitmentsItems)
                    {
                        PublishEvent(new CopyAndDisplayRequest(CopyAndDisplayRequest.RequestType.CrmCase)
                        {
                            Title = appointment.Subject,
                            Message = appointment.Body.CleanupHtml(),
                            Context = appointment
                        });
                    }
                }
            }
            finally
            {
                selection?.Dispose();
            }
        }

        /// <summary>
        /// The find text starts empty rather than null, so findByID_GetText returns "" until the
        /// user types.
        /// </summary>
        protected ServiceRibbonViewModelBase()
        {
            _sync = SyncStatus.Synced;
            _findText = string.Empty;
        }

        /// <summary>
        /// Switches to the folder list and selects the MyWork folder only when a connection exists.
        /// The add-in tab is activated afterwards in either case.
        /// </summary>
        public void Handle(ShowMyAssigneeFolderRequest message)
        {
            const OlNavigationModuleType moduleFolderList = Microsoft.Office.Interop.Outlook.OlNavigationModuleType.olModuleFolderList;
            OlApplicationWrapper.NavigateTo(moduleFolderList);
            if (OlConnection != null)
            {
                OlApplicationWrapper.SelectFolder(OlConnection.Store.RootFolder.MyWork);
            }
            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                Thread.Sleep(1000); // Necessary wait for folders inisilization
                RibbonUi.ActivateTab("AddinTab");
            }, "Handle(ShowMyAssigneeFolderRequest)");
        }

        /// <summary>
        /// Opens the task URL only for a valid task item whose TaskId is not the empty id; anything
        /// else is ignored.
        /// </summary>
        private void _openTaskProvider(TaskItem o)
        {
            if (TaskAdapter.IsValidItem(o))
            {
                var task = new TaskAdapter(o);
                if (task.TaskId.IsNotEmptyId())
                {
                    _urlService.OpenTask(task.TaskId);
                }
            }
        }

        /// <summary>
        /// Same guard as for tasks, but checks ProjectId and opens the project URL.
        /// </summary>
        private void _openProjectProvider(TaskItem o)
        {
            if (TaskAdapter.IsValidItem(o))
            {
                var task = new TaskAdapter(o);
                if (task.ProjectId.IsNotEmptyId())
                {
                    _urlService.OpenProject(task.ProjectId);
                }
            }
        }

        /// <summary>
        /// Opens the URL of each selected task item that passes the validity and non-empty TaskId
        /// checks. The selection is disposed afterwards.
        /// </summary>
        private void _openSelectedTasks()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Outlook_OpenTask);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                selection.TaskItems.ToList().ForEach(o =>
                {
                    if (TaskAdapter.IsValidItem(o))
                    {
                        var task = new TaskAdapter(o);
                        if (task.TaskId.IsNotEmptyId())
                        {
                            _urlService.OpenTask(task.TaskId);
                        }
                    }
                });
            }
            finally
            {
                selection?.Dispose();
            }
        }

        private void _openTaskItem(TaskItem o)
        {
            if (TaskAdapter.IsValidItem(o))
            {
                var task = new TaskAdapter(o);
                if (task.TaskId.IsNotEmptyId())
                {
                    _urlService.OpenTask(task.TaskId);
                }
            }
        }

        /// <summary>
        /// Same as opening selected tasks, but opens each valid item's project by ProjectId.
        /// </summary>
        private void _openSelectedProjects()
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Outlook_OpenProject);
            var selection = OlApplicationWrapper.GetActiveExplorerSelection();
            try
            {
                selection.TaskItems.ToList().ForEach(o =>
                {
                    if (TaskAdapter.IsValidItem(o))
                    {
                        var task = new TaskAdapter(o);
                        if (task.ProjectId.IsNotEmptyId())
                        {
                            _urlService.OpenProject(task.ProjectId);
                        }
                    }
                });
            }
            finally
            {
                selection?.Dispose();
            }
        }

        public void OpenPane(IRibbonControl sender, bool pressed)
        {
            _logger.DoWithReport(() =>
            {
                // The create pane is shown whatever the pressed state is. Returning early keeps it
                // out of the check-state handling below.
                if (sender.Tag == "pane_open_create")
                {
                    PublishEvent(new ShowCreateTaskPaneEvent());
                    return;
                }

                // When pressed, each known pane tag records a page view and publishes its pane
                // event; an unknown tag does nothing. When released, that tag is unchecked and the
                // welcome pane is shown.
                if (pressed)
                {
                    switch (sender.Tag)
                    {
                        case "pane_open_mytasks":
                            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CustomTaskPane_MyTaskList);
                            PublishEvent(new ShowTasksTaskPaneEvent());
                            break;
                        case "pane_open_favorite":
                            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CustomTaskPane_Favorite);
                            PublishEvent(new ShowFavoritePaneEvent());
                            break;
                        case "pane_open_timesheetlog":
                            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CustomTaskPane_TimeTracker);
                            PublishEvent(new ShowTrackingTimePaneEvent());
                            break;
                        case "pane_open_deviations":
                            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.CustomTaskPane_Deviations);
                            PublishEvent(new ShowPersonalDeviationsPaneEvent());
                            break;
                    }
                }
                else
                {
                    TaskPaneSetChecked(sender.Tag, false);
                    PublishEvent(new ShowWelcomePaneEvent());
                }
            }, nameof(OpenPane));
        }
        public bool IsTaskPaneOpened(IRibbonControl control)
        {
            // Returns false before product info is available, so the ribbon shows no pane as open.
            if (ProductInfo.Current == null)
            {
                return false;
            }
            return _logger.DoAndHandleAsNonCriticalException(() =>
            {
                if (control.Tag == "pane_open_create")
                {
                    return false;
                }
                // Only the first visible pane whose view has a GroupId is considered. The toggle
                // reads as pressed when that GroupId equals the control's Tag.
                var openedTaskPane = _taskPanesList.Values.FirstOrDefault(a => a.Visible && a.View is IPaneWithGroupId);
                if (openedTaskPane == null)
                {
                    return false;
                }
                if (((IPaneWithGroupId)openedTaskPane.View).GroupId == control.Tag)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }, nameof(IsTaskPaneOpened));
        }
        public bool IsPaneChecked(IRibbonControl control)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }
            return _logger.DoAndHandleAsNonCriticalException(() =>
            {
                var result = SettingsManager.LoadSettings<PanesSettings>();
                // The Tag is used as a property name on PanesSettings, and its value is unboxed to
                // bool. Each tag bound to this callback must therefore name a bool property, such
                // as a tag "X" needing a bool property X.
                return (bool)result.GetType().GetProperty(control.Tag).GetValue(result);
            }, nameof(IsPaneChecked));
        }
        public void TogglePaneOption(IRibbonControl sender, bool pressed)
        {
            _logger.DoWithReport(() =>
            {
                // In the first block, "pane_open_create" returns from its lambda after showing the
                // create pane. That return does not stop the second block below.
                if (pressed)
                {
                    switch (sender.Tag)
                    {
                        case "pane_open_mytasks":
                            {
                                PublishEvent(new ShowTasksTaskPaneEvent());
                            } break;
                        case "pane_open_favorite":
                            {
                                PublishEvent(new ShowFavoritePaneEvent());
                            } break;
                        case "pane_open_create":
                            {
                                PublishEvent(new ShowCreateTaskPaneEvent());
                                return;
                            }
                        case "pane_open_timesheetlog":
                            {
                                PublishEvent(new ShowTrackingTimePaneEvent());
                            } break;
                        case "pane_open_deviations":
                            {
                                PublishEvent(new ShowPersonalDeviationsPaneEvent());
                            } break;
                    }
                }
                else
                {
                    PublishEvent(new ShowWelcomePaneEvent());
                }
            }, nameof(TogglePaneOption));

            // This runs after the pane event and stores the new pressed state for every tag except
            // "pane_open_create". The create toggle therefore never keeps a checked state.
            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                if (sender.Tag != "pane_open_create")
                {
                    TaskPaneSetChecked(sender.Tag, pressed);
                }
            }, nameof(TogglePaneOption));
        }
        /// <summary>
        /// Looks the label id up in the resources. A missing key falls back to the id itself, so
        /// "btnSync" with no resource entry displays "btnSync". A placeholder is shown until
        /// product info exists.
        /// </summary>
        public override string GetLabelText(string labelId)
        {
            if (ProductInfo.Current == null)
            {
                return "[loading...]";
            }
            return OlResx.ResourceManager.GetObject(labelId)?.ToString() ?? string.Format("{0}", labelId);
        }

        /// <summary>
        /// Clears the find box and invalidates the menu so the ribbon reads the empty text back.
        /// </summary>
        private void CleanFindById()
        {
            _findText = string.Empty;
            InvalidateFolderContextMenu();
        }
        /// <summary>
        /// Blank or whitespace input is ignored and leaves the previous text. Otherwise the text is
        /// trimmed and searched at once; for example, "  42 " becomes "42".
        /// </summary>
        public void findByID_OnChange(IRibbonControl sender, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            _findText = value.Trim();
            findByID(sender);
        }
        public bool getSearchButtonEnabled(IRibbonControl sender)
        {
            if (ProductInfo.Current == null)
            {
                return false;
            }
            // The button stays disabled while _findTask is set. The search's continuation clears
            // it and invalidates the menu, which re-enables the button.
            return _logger.DoAndHandleAsCriticalException(() =>
            {
                return AddinIsConfigured(sender) && _findTask == null;
            }, nameof(getSearchButtonEnabled));
        }
        public string getSearchButtonSupertip(IRibbonControl sender)
        {
            if (ProductInfo.Current == null)
            {
                return "";
            }
            return _logger.DoAndHandleAsCriticalException(() =>
            {
                // A null supertip means no extra tip when the add-in is configured. Otherwise the
                // "not set up" message explains why the button is disabled.
                return AddinIsConfigured(sender) ? null : OlResx.ActionNotSetUp;
            }, nameof(getSearchButtonSupertip));
        }
        public void findByID(IRibbonControl sender)
        {
            _logger.DoAndHandleAsCriticalException(() =>
            {
                // A search already running for the same text is not started again. A different
                // text starts a new search.
                if (_findTask != null  && _findText == _findingText)
                {
                    return;
                }

                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Outlook_FindBy);

                int findNum;
                // Non-numeric text such as "abc" clears the box and searches nothing.
                if (!int.TryParse(_findText, out findNum))
                {
                    CleanFindById();
                    return;
                }
                _logger.DoWithWaitCursor(() =>
                {
                    // _findingText records which text the running search is for. The guard above
                    // compares against it.
                    _findingText = _findText;
                    _findTask = Task.Run(async () =>
                    {
                        // Local Outlook tasks with that number are tried first; a match is
                        // displayed and the lookup ends there.
                        var tasks = OlConnection.Tasks.Get(findNum);

                        var adapter = tasks?.FirstOrDefault();
                        if (adapter != null)
                        {
                            adapter.Display();
                            CleanFindById();
                            return;
                        }

                        // If no local task matches, the number is looked up in the connection's
                        // activity-name cache. A null result or an empty id shows a not-found
                        // message with the typed text.
                        var taskFromCache = await (await _connection()).Cache.ActivityNames.TryGetById(findNum);
                        if (taskFromCache == null || taskFromCache.Id.IsEmptyId())
                        {
                            MessageBox.Show(string.Format(OlResx.DisplayRequest_NotFoundById, _findText), OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            CleanFindById();
                            return;
                        }

                        // When the cache has a match, full activity details are fetched and
                        // published as a ShowActivityEvent.
                        var details = await (await _connection()).Ui.GetActivityDetails(taskFromCache.Id);
                        PublishEvent(new ShowActivityEvent {Activity = details.Activity});

                        CleanFindById();
                    });
                    // Invalidating right after the task starts lets the ribbon re-read the button
                    // state, which is now disabled because _findTask is set.
                    InvalidateFolderContextMenu();
                    // When the search finishes, whatever its outcome, the continuation resets the
                    // search state and invalidates the menu again.
                    _findTask.ContinueWith(o =>
                    {
                        _findTask = null;
                        _findingText = null;
                        InvalidateFolderContextMenu();
                    });
                });
            }, nameof(findByID));
        }
        public string findByID_GetText(IRibbonControl sender)
        {
            return _findText;
        }


        public void FullReSync(IRibbonControl control)
        {
            // A full resync is published on a background thread only when settings are configured;
            // otherwise the settings UI is requested.
            _logger.DoWithReport(() =>
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Ribbon_Sync_FullReсync);
                if (Settings.IsNotConfigured)
                {
                    PublishEvent(new ShowSettingsEvent());
                }
                else
                {
                    EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
                }
            }, nameof(FullReSync));
        }

        /// <summary>
        /// Records a page view and asks for the time-sheet window through an event.
        /// </summary>
        public void OpenTimeSheet(IRibbonControl control)
        {
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Ribbon_Task_CreateTimeSheetLog);
            PublishEvent(new ShowEpTimeSheetWindowEvent());
        }
        /// <summary>
        /// Several callbacks in this class return placeholder values while ProductInfo.Current is
        /// null. This invalidates the folder context menu once initialization is reported.
        /// </summary>
        public void Handle(AppInitialized message)
        {
            InvalidateFolderContextMenu();
        }
    }
}
