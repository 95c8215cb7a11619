/*
 * Shows activity log records in a grid, narrowed to the logs of a given set of time tracker
 * entries. The caller assigns TimeTrackerEntries before the window binds. Binding then loads every
 * log and builds a filter that matches any of those entries' IDs. Selected logs can be deleted
 * through the log repository, and opening a log opens its time tracker entry through the entry
 * service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Repository;
using DevExpress.Data.Filtering;
using Caliburn.Micro;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class TimeEntryLogsListViewModel : EnhGridViewModelBase<TimeEntryLogModel>, INotifyPanel
    {
        #region Fields

        private readonly InvoiceRepository _invoiceRepository;
        private readonly TimeEntryStorage _timeEntryStorage;
        private readonly TimeEntryLogRepository _timeEntryLogRepository;
        private readonly IEntryService _entryService;
        private IEnumerable<TimeTrackerEntryModel> timeTrackerEntries;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Must be non-null when the view binds, because the filter is built from it.
        /// </summary>
        public IEnumerable<TimeTrackerEntryModel> TimeTrackerEntries
        {
            get => timeTrackerEntries;
            set
            {
                if (Equals(TimeTrackerEntries, value))
                {
                    return;
                }
                timeTrackerEntries = value;
                OnPropertyChanged(nameof(TimeTrackerEntries));
            }
        }

        private ToolbarViewModel toolbarViewModel;

        public ToolbarViewModel ToolbarViewModel
        {
            get => toolbarViewModel;
            set
            {
                if (Equals(toolbarViewModel, value))
                {
                    return;
                }
                toolbarViewModel = value;
                OnPropertyChanged(nameof(ToolbarViewModel));
            }
        }

        #endregion Properties

        #region Constructors

        /// <exclude />
        /// <summary>
        /// Needed for Caliburn Activations
        /// Please use other constructor.
        /// </summary>
        public TimeEntryLogsListViewModel() : base(true)
        { }

        /// <summary>
        /// Used for dependency injection; the parameterless constructor leaves all of these
        /// dependencies null.
        /// </summary>
        public TimeEntryLogsListViewModel(InvoiceRepository invoiceRepository, TimeEntryStorage timeEntryStorage, TimeEntryLogRepository timeEntryLogRepository, IEntryService entryService)
        {
            _invoiceRepository = invoiceRepository;
            _timeEntryStorage = timeEntryStorage;
            _timeEntryLogRepository = timeEntryLogRepository;
            _entryService = entryService;
            this.DisplayName = "Activity Logs";
        }

        #endregion Constructors

        #region OnMethods

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // ToolbarViewModel must be assigned before initialization, since neither constructor
            // sets it.
            ToolbarViewModel.ConductWith(this);
        }

        protected override async Task OnModelBindAsync()
        {
            var data = await _timeEntryLogRepository.LoadAll();
            this.Data = data.ToBindableList();
            // Each entry becomes an equality condition on TimeTrackerEntryId; with entries 3 and
            // 7, GetFilterString ORs the two conditions into one criterion that matches either ID.
            var timeEntries = TimeTrackerEntries.Select(t => (BinaryOperator)(new OperandProperty(this.GetFieldName<int?>(x => x.TimeTrackerEntryId)) == new OperandValue(t.TimeTrackerEntryId)));
            // With no entries the array is empty, so the filter string is empty.
            this.FilterString = this.GetFilterString(timeEntries.ToArray());
        }

        #endregion OnMethods

        #region Methods

        public override async Task DeleteEntries()
        {
            // Iterates a copy of the selection, so the list stays fixed while the deletes run.
            foreach (var e in this.SelectedEntries.ToList())
            {
                // Each delete is awaited, so the refresh below runs after the deletions finish.
                await _timeEntryLogRepository.Delete(e);
            }
            await RefreshData();
        }

        /// <summary>
        /// Concats the given filterstrings
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns>The complete filterstring</returns>
        private string GetFilterString(params CriteriaOperator[] criteria)
        {
            CriteriaOperator cs = null;
            // Null criteria are skipped. The first non-null criterion starts the expression and
            // each later one is ORed onto it, so a single criterion is returned unchanged.
            foreach (CriteriaOperator c in criteria)
            {
                if (!(c is null))
                {
                    if (cs is null)
                    {
                        cs = c;
                    }
                    else
                    {
                        cs |= c;
                    }
                }
            }
            // Returns an empty string when no non-null criterion was given.
            return cs is null ? string.Empty : cs.ToString();
        }

        /// <summary>
        /// Opens the time entry
        /// </summary>
        /// <param name="key"></param>
        public override void OpenItem(TimeEntryLogModel key)
        {
            // Logs without a time tracker entry ID have nothing to open.
            if (!key.TimeTrackerEntryId.HasValue)
            {
                return;
            }
            Task.Run(() =>
            {
                // Loads the entry by its ID and passes it to the entry service to open.
                _entryService.OpenEntry(_timeEntryStorage.GetById(key.TimeTrackerEntryId.Value).Result);
            })
            .Wait();  // Sync call needed, because await does not work
        }

        #endregion Methods
    }
}
