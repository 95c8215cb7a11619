/*
 * A time sheet view model that takes time entries through three pages: the Home list, a Preview of
 * the chosen entries and a Finish page after export. Binding on Home reads the connection's
 * metadata and time activities, hides billed entries, gives entries without an activity a default
 * one, and subscribes handlers that keep activity names in step with ids. Preview copies the
 * selection into Data and trims it for export. ExportToEp inserts time logs per activity and
 * records success or failure on each entry. BackToList reverses either step. CurrentPage is the
 * shared state, and every page flag and guard is derived from it.
 */
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.ViewModels;
using Caliburn.Micro;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TsResx = Evtalix.Resrces.TsResx;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels
{
    

    public class EpTimeSheetViewModel : TimeSheetViewModel
    {
        /// <summary>
        /// Stages of the export flow: Preview and ExportToEp move forward, and BackToList moves one
        /// step back.
        /// </summary>
        protected enum Page
        {
            Home,
            Preview,
            Finish
        }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ISoftwareService _softwareService;
        /// <summary>
        /// Called each time a connection is needed, in binding, OpenItem and export; nothing here
        /// keeps the result between calls.
        /// </summary>
        private readonly Func<Task<IConnection>> _conFunc;
        private readonly IEventAggregator _eventAggregator;

        private ActivityLookUp _activityLookUp;
        private TimeActivity _selectedTimeEntryActivity;
        private IList<TimeActivity> _timeActivities;
        private bool _timeEntryActivityIsSupported;
        private bool _isBillableSupported;
        private bool _showBilledEntries;
        private ConnectionMetadata _metadata;
        /// <summary>
        /// Starts as Home, the first enum member, so a new view model shows the list page.
        /// </summary>
        private Page _currentPage;

        /// <summary>
        /// Leaves the injected fields null, so members that call _conFunc or _eventAggregator need
        /// the other constructor.
        /// </summary>
        public EpTimeSheetViewModel() { }

        /// <summary>
        /// The software service goes to the base class and is also kept locally.
        /// </summary>
        public EpTimeSheetViewModel(TimeTrackerStore store, IEntryService entryService, 
            ISoftwareService softwareService, Func<Task<IConnection>> conFunc, IEventAggregator eventAggregator) : base(store, entryService, softwareService)
        {
            _softwareService = softwareService;
            _conFunc = conFunc;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Like the other setters here, it skips the change notification when the new value equals
        /// the current one.
        /// </summary>
        public ActivityLookUp ActivityLookUp
        {
            get => _activityLookUp;
            set
            {
                if (Equals(_activityLookUp, value))
                {
                    return;
                }

                _activityLookUp = value;
                NotifyOfPropertyChange(() => ActivityLookUp);
            }
        }

        public TimeActivity SelectedTimeEntryActivity
        {
            get => _selectedTimeEntryActivity;
            set
            {
                if (Equals(_selectedTimeEntryActivity, value))
                {
                    return;
                }

                _selectedTimeEntryActivity = value;
                NotifyOfPropertyChange(() => SelectedTimeEntryActivity);
            }
        }

        public IList<TimeActivity> TimeActivities
        {
            get => _timeActivities;
            set
            {
                if (Equals(TimeActivities, value))
                {
                    return;
                }

                _timeActivities = value;
                NotifyOfPropertyChange(() => TimeActivities);
            }
        }

        public bool TimeEntryActivityIsSupported
        {
            get => _timeEntryActivityIsSupported;
            set
            {
                if (_timeEntryActivityIsSupported == value)
                {
                    return;
                }

                _timeEntryActivityIsSupported = value;
                NotifyOfPropertyChange(() => TimeEntryActivityIsSupported);
            }
        }

        public bool IsBillableSupported
        {
            get => _isBillableSupported;
            set
            {
                if (_isBillableSupported == value)
                {
                    return;
                }

                _isBillableSupported = value;
                NotifyOfPropertyChange(() => IsBillableSupported);
            }
        }

        /// <summary>
        /// Only read while binding on the Home page, so changing it takes effect on the next bind.
        /// </summary>
        public bool ShowBilledEntries
        {
            get => _showBilledEntries;
            set
            {
                if (_showBilledEntries == value)
                {
                    return;
                }

                _showBilledEntries = value;
                NotifyOfPropertyChange(() => ShowBilledEntries);
            }
        }

        public ConnectionMetadata Metadata
        {
            get => _metadata;
            set
            {
                if (Equals(_metadata, value))
                {
                    return;
                }

                _metadata = value;
                NotifyOfPropertyChange(() => Metadata);
            }
        }

        /// <summary>
        /// Recomputed on every read from ProductInfo.Current.IsEp, and no change notification is
        /// raised for it.
        /// </summary>
        public string LinkedTaskColumnHeader
        {
            get
            {
                if (ProductInfo.Current.IsEp)
                {
                    return TsResx.TimeSheet_Grid_LinkedActivity_Text;
                }

                return TsResx.TimeSheet_Grid_LinkedIssue_Text;
            }
        }

        public string ExportButtonText
        {
            get
            {
                if (ProductInfo.Current.IsEp)
                {
                    return TsResx.TimeSheet_Grid_ImportButton_Text;
                }

                return TsResx.TimeSheet_Grid_ImportRedmineButton_Text;
            }
        }

        public string ExportButtonTooltip
        {
            get
            {
                if (ProductInfo.Current.IsEp)
                {
                    return TsResx.TimeSheet_Grid_ImportButton_ToolTip;
                }

                return TsResx.TimeSheet_Grid_ImportButtonRedmine_Tooltip;
            }
        }

        /// <summary>
        /// Caliburn.Micro's Can-prefix guard for RefreshData; the CurrentPage setter raises its
        /// notification.
        /// </summary>
        public bool CanRefreshData => CurrentPage == Page.Home;

        /// <summary>
        /// The base bind runs first, so Data already holds the entries that the rest of this method
        /// filters and annotates.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            await base.OnModelBindAsync();

            var connection = await _conFunc();

            // Metadata, support flags and TimeActivities are loaded only on Home; on Preview or
            // Finish the values from the last Home bind are reused.
            if (CurrentPage == Page.Home)
            {
                if (!ShowBilledEntries)
                {
                    Data = Data.Where(x => !x.IsBilled).ToBindableList();
                }

                Metadata = connection.Metadata;
                IsBillableSupported = Metadata.IsBillableSupported;
                TimeEntryActivityIsSupported = Metadata.TimeEntryActivityIsSupported;

                // AvailableTimeActivities is a delegate that may be absent; if it is null,
                // TimeActivities keeps its earlier value, which may be null.
                if (TimeEntryActivityIsSupported &&
                    connection.AccountInfo.AvailableTimeActivities != null)
                {
                    TimeActivities = await connection.AccountInfo.AvailableTimeActivities();
                }
            }

            foreach (var entry in Data)
            {
                // The default is the first activity flagged IsDefault, otherwise the first in the
                // list. With [A, B(default)] it picks B, with [A, B] it picks A, and with an empty
                // or null list the id becomes null.
                if (TimeEntryActivityIsSupported && entry.TimeEntryActivityId.IsEmptyId())
                {
                    var defaultActivity = TimeActivities?.FirstOrDefault(x => x.IsDefault) ??
                        TimeActivities?.FirstOrDefault();
                    entry.TimeEntryActivityId = defaultActivity?.Id;
                }

                // Ids are compared after ToId so that two forms of the same id match; an id
                // missing from the list gives an empty name.
                if (TimeEntryActivityIsSupported && entry.TimeEntryActivityId.IsNotEmptyId())
                {
                    var activity = TimeActivities?
                        .FirstOrDefault(x => x.Id.ToId() == entry.TimeEntryActivityId.ToId());
                    entry.TimeEntryActivityName = activity?.Name ?? string.Empty;
                }

                // Fires when either id changes and recomputes both display names; the subscription
                // is tied to Handlers through DisposeWith.
                entry.IfChanged(x => x.ActivityId)
                    .Or(x => x.TimeEntryActivityId)
                    .Do(async t =>
                    {
                        if (t.ActivityId.IsEmptyId()) 
                        {
                            t.ActivityName = string.Empty;
                        }
                        else
                        {
                            // Task names come from the connection cache captured when this bind
                            // ran.
                            var task = await connection.Cache.ActivityNames.GetById(t.ActivityId);
                            t.ActivityName = task?.Name ?? string.Empty;
                        }

                        // Without activity support, only ActivityName is kept up to date.
                        if (!TimeEntryActivityIsSupported)
                        {
                            return;
                        }

                        if (t.TimeEntryActivityId.IsEmptyId())
                        {
                            t.TimeEntryActivityName = string.Empty;
                        }
                        else
                        {
                            var activity = TimeActivities?
                                .FirstOrDefault(x => x.Id.ToId() == t.TimeEntryActivityId.ToId());
                            t.TimeEntryActivityName = activity?.Name ?? string.Empty;
                        }
                    })
                    .DisposeWith(Handlers);

                // Also reacts to ActivityId alone: an empty id clears the name, otherwise the name
                // is read from the cache.
                entry.IfChanged(x => x.ActivityId)
                    .Do(async t =>
                    {
                        if (t.ActivityId.IsEmptyId())
                        {
                            t.ActivityName = string.Empty;
                            return;
                        }

                        var task = await connection.Cache.ActivityNames.GetById(t.ActivityId);
                        t.ActivityName = task?.Name ?? string.Empty;
                    })
                    .DisposeWith(Handlers);
            }
        }

        /// <summary>
        /// The page flags and CanRefreshData are computed from this value and have no backing
        /// fields, so each of them is notified whenever the page changes.
        /// </summary>
        protected Page CurrentPage
        {
            get => _currentPage;
            set
            {
                if (_currentPage == value)
                {
                    return;
                }

                _currentPage = value;
                NotifyOfPropertyChange(() => CanRefreshData);
                NotifyOfPropertyChange(() => IsHomeView);
                NotifyOfPropertyChange(() => IsPreviewView);
                NotifyOfPropertyChange(() => IsFinishView);
                NotifyOfPropertyChange(() => IsPreviewOrFinishView);
                NotifyOfPropertyChange(() => CurrentPage);
            }
        }

        /// <summary>
        /// Preview needs at least one selected entry.
        /// </summary>
        public bool CanPreview => SelectedEntries.Count >= 1;
        
        public bool IsHomeView
        {
            get => CurrentPage == Page.Home;
            set
            {
                if (IsHomeView == value)
                {
                    return;
                }

                NotifyOfPropertyChange(() => IsHomeView);
            }
        }

        public bool IsPreviewView => CurrentPage == Page.Preview;

        public bool IsFinishView => CurrentPage == Page.Finish;

        public bool IsPreviewOrFinishView => CurrentPage == Page.Finish || CurrentPage == Page.Preview;

        /// <summary>
        /// Data is replaced by the selection, so the grid shows only those entries. A blank
        /// description takes the Subject, and durations over 24 hours are capped: 26h30m becomes
        /// 24h, while 23h stays as it is.
        /// </summary>
        public void Preview()
        {
            var entries = SelectedEntries.ToBindableList();
            entries.Where(x => string.IsNullOrWhiteSpace(x.Description))
                .Apply(x => x.Description = x.Subject);
            entries.Where(x => x.Duration > TimeSpan.FromHours(24))
                .Apply(x => x.Duration = TimeSpan.FromHours(24));
            Data = entries;
            CurrentPage = Page.Preview;
        }

        /// <summary>
        /// From Preview the entry ids are remembered rather than the objects, so the selection can
        /// be matched against whatever Data holds after the refresh; entries no longer present drop
        /// out of the selection.
        /// </summary>
        public async Task BackToList()
        {
            if (CurrentPage == Page.Preview)
            {
                var entries = Data.Select(x => x.TimeTrackerEntryId).ToList();
                CurrentPage = Page.Home;
                await RefreshData();
                SelectedEntries = Data
                    .Where(x => entries.Contains(x.TimeTrackerEntryId))
                    .ToBindableList();
            }
            else if (CurrentPage == Page.Finish)
            {
                // From Finish it returns to Preview showing only the entries whose export failed,
                // so they can go through another export.
                CurrentPage = Page.Preview;
                Data = Data.Where(x => x.IsHasException).ToBindableList();
            }
        }

        /// <summary>
        /// On Finish the report leaves out selected entries that failed to export; on other pages
        /// it includes every selected entry.
        /// </summary>
        public void PrintTimeSheet()
        {
            if (CurrentPage == Page.Finish)
            {
                IoC.Get<IWindowManager>().ShowWindow(new TimeSheetReportViewModel(
                    SelectedEntries.Where(x => !x.IsHasException)));
                return;
            }

            IoC.Get<IWindowManager>().ShowWindow(new TimeSheetReportViewModel(SelectedEntries));
        }

        /// <summary>
        /// For task items with an activity id, the activity details are fetched and a
        /// ShowActivityEvent is published, and the method returns there. If anything fails, a
        /// warning is logged and control falls through to base.OpenItem, which also handles every
        /// other entry. The busy ticket is released by the using block on both paths.
        /// </summary>
        public override async void OpenItem(TimeTrackerEntryModel key)
        {
            if (key.EntryType == EntryType.TaskItem && !key.ActivityId.IsNullOrEmpty())
            {
                using (BusyWatcher.GetTicket())
                {
                    try
                    {
                        var con = await _conFunc();
                        var activityDetails = await con.Ui.GetActivityDetails(key.ActivityId);
                        _eventAggregator.PublishOnCurrentThread(new ShowActivityEvent
                        {
                            Activity = activityDetails.Activity
                        });
                        return;
                    }catch(Exception ex)
                    {
                        _logger.Warn(ex, "An error while open time entry.");
                    }
                }
            }

            base.OpenItem(key);
        }

        /// <summary>
        /// The page switches to Finish before any work, and Task.Yield hands control back to the
        /// caller so the export continues asynchronously after that change.
        /// </summary>
        public async Task ExportToEp()
        {
            CurrentPage = Page.Finish;
            await Task.Yield();
            using (BusyWatcher.GetTicket())
            {
                var connection = await _conFunc();
                var userId = connection.AccountInfo.CurrentUser.Id;
                // Entries without an ActivityId are skipped and get no status. The rest are
                // grouped by normalized id, so five entries on two activities lead to two detail
                // fetches and five inserts.
                var groups = Data.ToList().Where(x => x.ActivityId != null)
                    .GroupBy(x => x.ActivityId.ToId());
                // Groups run concurrently through WhenAll, while the entries inside a group are
                // inserted one after another.
                await Task.WhenAll(groups.Select(async gr =>
                {
                    try
                    {
                        var activity = await connection.Ui.GetActivityDetails(gr.Key.ToStringId());
                        foreach(var item in gr)
                        {
                            try
                            {
                                // Duration becomes decimal hours, so 1h30m is sent as 1.5.
                                var entry = new TimeEntry
                                {
                                    Billable = item.IsBillable,
                                    Description = item.Description,
                                    Duration = (decimal)item.Duration.TotalHours,
                                    EntryDate = item.EntryDate,
                                    TaskId = item.ActivityId.ToId(),
                                    UserId = userId.ToId(),
                                    TimeActivityName = item.TimeEntryActivityName,
                                    TimeActivityId = item.TimeEntryActivityId.ToId()
                                };
                                // Status, IsBilled and the store update follow only a successful
                                // insert; once persisted as billed, the entry is hidden on the
                                // next Home bind unless ShowBilledEntries is set.
                                await activity.TimeLogs.Insert(entry);
                                item.ExportException = null;
                                item.ExportStatus = TsResx.TimeSheet_Grid_ExportStatus_Text;
                                item.IsBilled = true;
                                await Store.UpdateEntry(item);
                            }
                            catch (Exception ex)
                            {
                                // A failed entry keeps its exception and message, and the
                                // remaining entries in the group still run.
                                _logger.Warn(ex, "An error while exporting time entry.");
                                item.ExportException = ex;
                                item.ExportStatus = ex.Message;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the activity details cannot be fetched, every entry in the group is
                        // marked with that same exception.
                        gr.Apply(p =>
                        {
                            p.ExportException = ex;
                            p.ExportStatus = ex.Message;
                        });
                    }
                }));
            }
        }
    }
}
