/*
 * Drives a grid of time-tracking entries with running totals and a company list, plus actions to
 * open, log, delete and invoice entries. While the screen is active it listens to the store's
 * ActiveEntriesUpdated event and reloads data on each notification; deactivation unsubscribes and
 * resets the bind status. OnModelBindAsync loads entries from the store, rebuilds the company
 * list, clears the selection and posts license and update notifications. Observers set up in
 * OnInitialize re-raise the five total properties whenever Data or SelectedEntries is replaced or
 * their contents change. MakeInvoice creates and names an invoice, marks the selected entries
 * billed, opens the invoice window and closes this screen.
 */
using System;
using Evtalix.Framework;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Core;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Common;
using Evtalix.TimeTracker.Ui.Repository;
using Caliburn.Micro;
using NLog;
using EnumerableExtensions = Caliburn.Micro.EnumerableExtensions;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class TimeSheetViewModel : EnhGridViewModelBase<TimeTrackerEntryModel>, INotifyPanel
    {
        #region Fields

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IEntryService _entryService;
        private readonly ISoftwareService _softwareService;
        protected readonly TimeTrackerStore Store;
        private ToolbarViewModel _toolbarViewModel;
        private IList<string> _possibleCompanies;

        #endregion

        #region Binding Properties

        public ToolbarViewModel ToolbarViewModel
        {
            get { return _toolbarViewModel; }
            set
            {
                if (Equals(_toolbarViewModel, value)) return;
                _toolbarViewModel = value;
                OnPropertyChanged(() => ToolbarViewModel);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Design-time constructor. It throws outside design mode and fills Data with three sample
        /// entries, one of each EntryType shown.
        /// </summary>
        public TimeSheetViewModel()
        {
            if (!IsInDesignMode)
                throw new ApplicationException();

            var r = new BindableCollection<TimeTrackerEntryModel>();
            r.Add(new TimeTrackerEntryModel
            {
                Subject = "Email Subject 1",
                Email = "sender@company.example",
                Company = "Company",
                Duration = TimeSpan.FromSeconds(13),
                EntryType = EntryType.MailItem
            });
            r.Add(new TimeTrackerEntryModel
            {
                Subject = "Task Subject 1",
                Email = "",
                Company = "Company",
                Duration = TimeSpan.FromSeconds(1),
                EntryType = EntryType.TaskItem
            });
            r.Add(new TimeTrackerEntryModel
            {
                Subject = "Activity Name 1",
                Email = "sender@company.example",
                Company = "Company",
                Duration = TimeSpan.FromSeconds(100),
                EntryType = EntryType.Activity
            });
            Data = r;
        }

        public TimeSheetViewModel(TimeTrackerStore store, IEntryService entryService, ISoftwareService softwareService)
        {
            Store = store;
            _entryService = entryService;
            _softwareService = softwareService;
        }

        public IList<string> PossibleCompanies
        {
            get { return _possibleCompanies; }
            set
            {
                if (Equals(PossibleCompanies, value)) return;
                _possibleCompanies = value;
                OnPropertyChanged(() => PossibleCompanies);
            }
        }

        /// <summary>
        /// These totals have no backing fields, so the UI only sees new values when
        /// NotifySumValuesChanged raises them; a null collection yields zero. For the design sample
        /// data (13 s + 1 s + 100 s = 114 s), SumMinutes is 1.9 and SumHours is about 0.0317.
        /// </summary>
        public TimeSpan SelectedDuration => TimeSpan.FromSeconds(SelectedEntries?.Sum(x => x.Duration.TotalSeconds) ?? 0);
        public double SelectedMinutes => SelectedEntries?.Sum(x => x.Duration.TotalMinutes) ?? 0;
        public double SelectedHours => SelectedMinutes / 60;
        public double SumMinutes => Data?.Sum(x => x.Duration.TotalMinutes) ?? 0;
        public double SumHours => SumMinutes / 60;

        #endregion

        #region ViewModelBase Overrides

        protected override void OnInitialize()
        {
            DisplayName = "Time Sheet";
            // Can be set in notifications
            IsEnabled = true;
            // ToolbarViewModel must already be set; ConductWith activates and deactivates it
            // together with this screen.
            ToolbarViewModel.ConductWith(this);

            // Each time SelectedEntries is replaced, the totals are refreshed and the new
            // collection's CollectionChanged is hooked, so selecting or deselecting rows also
            // updates them.
            this.IfChanged(x => x.SelectedEntries)
                .Do(x =>
                {
                    NotifySumValuesChanged();
                    x.SelectedEntries.CollectionChanged += OnCollectionChanged;
                })
                .DisposeWith(Handlers);

            // Follows the same pattern for Data, so added or removed rows refresh the grand
            // totals.
            this.IfChanged(x => x.Data)
                .Do(x =>
                {
                    NotifySumValuesChanged();
                    x.Data.CollectionChanged += OnCollectionChanged;
                })
                .DisposeWith(Handlers);

            base.OnInitialize();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Subscribed here and removed in OnDeactivate, so store updates trigger reloads only
            // while this screen is active.
            Store.ActiveEntriesUpdated += StoreOnActiveEntriesUpdated;
        }

        protected override void OnDeactivate(bool close)
        {
            // Will instantly clear the grid BindableCollection
            base.OnDeactivate(close);

            // Dispose
            Store.ActiveEntriesUpdated -= StoreOnActiveEntriesUpdated;
            ResetDataBindStatus();
        }

        private void StoreOnActiveEntriesUpdated(object sender, EventArgs eventArgs)
        {
            BeginRefreshData();
        }

        /// <summary>
        /// Raises all five totals together, because any change to data or selection can affect
        /// them.
        /// </summary>
        private void NotifySumValuesChanged()
        {
            NotifyOfPropertyChange(()=>SelectedDuration);
            NotifyOfPropertyChange(()=>SelectedMinutes);
            NotifyOfPropertyChange(()=>SelectedHours);
            NotifyOfPropertyChange(()=>SumHours);
            NotifyOfPropertyChange(()=>SumMinutes);
        }

        protected override async Task OnModelBindAsync()
        {
            var entries = await Store.GetTimeTracker();
            // Data must be assigned before UpdatePossibleCompanies runs, since that method reads
            // Data.
            Data = entries.ToBindableList();
            UpdatePossibleCompanies();

            // Clear selection
            SelectedEntries = new BindableCollection<TimeTrackerEntryModel>();

            // The not-licensed check runs first and the free check only runs otherwise, so at most
            // one of these two messages is added; either one disables the grid. The update message
            // is decided independently.
            if (_softwareService.LicenseService.License.IsNotLicensedVersion)
            {
                Notificator.AddSpecialMessage(SpecialNotify.NotLicensedVersion);
                IsEnabled = false;
            }
            else
                if (_softwareService.LicenseService.License.IsFree)
                {
                    Notificator.AddSpecialMessage(SpecialNotify.FreeVersion);
                    IsEnabled = false;
                }

            if (_softwareService.UpdateAvailable && !SoftwareService.DismissUpdateMessage)
                Notificator.AddSpecialMessage(SpecialNotify.NewVersion);
        }

        private void UpdatePossibleCompanies()
        {
            PossibleCompanies = Data.Select(x => x.Company)
                .Where(x => !x.StartsWith("@"))
                .Distinct()
                .OrderBy(x => x)
                .ToList();
        }

        #endregion

        #region EventHandling

        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            NotifySumValuesChanged();
        }

        #endregion

        #region EnhGridView Overrides

        // Double Click
        public override void OpenItem(TimeTrackerEntryModel key)
        {
            // Will always open to one window..
            _entryService.OpenEntry(key);
        }

        public async Task OpenLogs()
        {
            var vm = IoC.Get<TimeEntryLogsListViewModel>();
            // Copies the selection into a list, so the logs window keeps the entries selected at
            // this moment.
            vm.TimeTrackerEntries = SelectedEntries.ToList();
            IoC.Get<IWindowManager>().ShowWindow(vm);

            await Task.Yield();
        }

        /// <summary>
        /// Removes the selected entries from the store concurrently. If any removal throws, the
        /// grid rows are left in place and no reload happens.
        /// </summary>
        public override async Task DeleteEntries()
        {
            // Snapshots the selection so the loop works on a fixed list while rows are removed
            // from Data.
            var entries = SelectedEntries.ToList();
            // Remove from Db
            await Task.WhenAll(entries.Select(async k => await Store.RemoveEntry(k)));
            // Remove from grid
            foreach(var item in entries)
                Data.Remove(item);

            // Refresh data
            await RefreshData();
        }

        public override async Task UdpateEntry(TimeTrackerEntryModel entry)
        {
            // Refreshes the totals after saving, since the entry's duration may have changed.
            await Store.UpdateEntry(entry);
            NotifySumValuesChanged();
            // Check whether entry exists in companies list otherwise refresh possible companies
            if (!PossibleCompanies.Contains(entry.Company))
                UpdatePossibleCompanies();
        }

        public async Task MakeInvoice()
        {
            var invoiceRepository = IoC.Get<InvoiceRepository>();
            var teStorage = IoC.Get<TimeEntryStorage>();
            var invoice = new Invoice { InvoiceDate = DateTime.Now };
            // The invoice is inserted before naming so the store has assigned its Id; the name is
            // set afterwards and saved.
            await invoiceRepository.Insert(invoice);
            invoice.Name = "Invoice #" + invoice.Id;
            await invoiceRepository.Update(invoice);

            // Gives each selected entry the new invoice's InvoiceId and marks it billed.
            // InvoiceViewModel later loads the invoice's entries by this key, and the changes are
            // persisted by UpdateAll.
            SelectedEntries.Apply(x =>
            {
                x.InvoiceId = invoice.InvoiceId;
                x.IsBilled = true;
            });
            await teStorage.UpdateAll(SelectedEntries);

            var vm = IoC.Get<InvoiceViewModel>();
            // Invoice must be assigned before ShowWindow, because InvoiceViewModel.OnInitialize
            // reads it.
            vm.Invoice = invoice;

            //display invoice model...
            IoC.Get<IWindowManager>().ShowWindow(vm);

            // After invoicing we should not be able to select those entries
            TryClose();

            await Task.Yield();
        }


        #endregion

    }
}
