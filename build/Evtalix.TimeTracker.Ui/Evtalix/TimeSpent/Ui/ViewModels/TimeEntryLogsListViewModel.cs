/*
 * Grid of time entry log records, filtered to the time-spent entries in TimeSpentEntries. On model
 * bind it attaches the toolbar to this screen and loads every log from the log repository into
 * Data. It then builds FilterString by joining one TimeSpentEntryId equality per entry with Or.
 * Delete removes each selected log through the repository and then reloads the grid.
 * ToolbarViewModel and TimeSpentEntries are only ever set from outside, so both must be assigned
 * before binding runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using Evtalix.TimeSpent.Ui.Model;
using Evtalix.TimeSpent.Ui.Repository;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
    /// <summary>
    /// View Model for implementing base grid view
    /// </summary>
    public class TimeEntryLogsListViewModel : EnhGridViewModelBase<TimeEntryLogModel>, INotifyPanel
    {
        private readonly InvoiceRepository _invoiceRepository;
        private readonly TimeEntryStorage _timeEntryStorage;
        private readonly TimeEntryLogRepository _timeEntryLogRepository;
        /// <summary>
        /// Replacing this sequence only raises a notification; FilterString is rebuilt at the next
        /// bind.
        /// </summary>
        private IEnumerable<TimeSpentEntryModel> _timeSpentEntries;

        public IEnumerable<TimeSpentEntryModel> TimeSpentEntries
        {
            get { return _timeSpentEntries; }
            set
            {
                if (ReferenceEquals(_timeSpentEntries, value)) return;
                _timeSpentEntries = value;
                NotifyOfPropertyChange(() => TimeSpentEntries);
            }
        }

        ToolbarViewModel _toolbarViewModel;

        public ToolbarViewModel ToolbarViewModel
        {
            get { return _toolbarViewModel; }
            set
            {
                if (ReferenceEquals(_toolbarViewModel, value)) return;
                _toolbarViewModel = value;
                NotifyOfPropertyChange(() => ToolbarViewModel);
            }
        }

        public TimeEntryLogsListViewModel(InvoiceRepository invoiceRepository, TimeEntryStorage timeEntryStorage, TimeEntryLogRepository timeEntryLogRepository)
        {
            _invoiceRepository = invoiceRepository;
            _timeEntryStorage = timeEntryStorage;
            _timeEntryLogRepository = timeEntryLogRepository;
            DisplayName = "Time Spent Logs";
        }
       
        protected async override Task OnModelBindAsync()
        {
            ToolbarViewModel.ConductWith(this);

            // Every log is loaded without filtering, and FilterString does the narrowing
            // afterwards.
            Data = (await _timeEntryLogRepository.LoadAll()).ToBindableList();

            // For example, entries with ids 3 and 7 give two equality criteria joined by Or, while
            // an empty sequence gives an empty filter string.
            FilterString = GetFilterString(TimeSpentEntries.Select(GetCriteria).ToArray());
        }

        public override async Task DeleteEntries()
        {
            // Every selected log is deleted first, and RefreshData reloads the data only after all
            // the deletions.
            SelectedEntries.ForEach(DeleteEntry);
            await RefreshData();
        }

        private string GetFilterString(params CriteriaOperator[] criteria)
        {
            // The result stays null until the first non-null criterion appears, which then becomes
            // the result as it is.
            CriteriaOperator resultCriteria = null;
            foreach (var criteriaOperator in criteria)
            {
                // ReferenceEquals is used because CriteriaOperator overloads == to build a
                // criterion rather than to compare.
                if (ReferenceEquals(criteriaOperator, null))
                {
                    continue;
                }

                if (ReferenceEquals(resultCriteria, null))
                {
                    resultCriteria = criteriaOperator;
                }
                else
                {
                    // The overloaded | operator joins each later criterion onto the result with
                    // Or.
                    resultCriteria |= criteriaOperator;
                }
            }
            // When no criterion is usable, the filter is an empty string, not a serialized null.
            return ReferenceEquals(resultCriteria, null) ? string.Empty : resultCriteria.ToString();
        }


        /// <summary>
        /// The overloaded == returns a BinaryOperator, not a bool. It matches the property taken
        /// from the TimeSpentEntryId selector against this entry's id.
        /// </summary>
        private BinaryOperator GetCriteria(TimeSpentEntryModel t)
            => new OperandProperty(GetFieldName<int?>(x => x.TimeSpentEntryId)) ==
               new OperandValue(t.TimeSpentEntryId);

        private void DeleteEntry(TimeEntryLogModel e) => _timeEntryLogRepository.Delete(e);
    }
}
