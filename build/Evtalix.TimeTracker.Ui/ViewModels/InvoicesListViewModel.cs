/*
 * Lists invoices in a grid, shows notices about license state and available updates, and opens,
 * edits or deletes the selected invoices. Binding loads all invoices and all time entries, then
 * sums each invoice's entry durations into its TotalHours before publishing the list as Data.
 * Opening an invoice shows an InvoiceViewModel window. OpenLogs gathers the time entries of the
 * selected invoices and hands them to a TimeEntryLogsListViewModel window. Deletes go through the
 * invoice repository one at a time and are followed by a refresh.
 */
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Repository;
using Caliburn.Micro;
using Evtalix.Framework.Common;
using System.Collections.Generic;
using Evtalix.Resrces;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class InvoicesListViewModel : EnhGridViewModelBase<Invoice>, INotifyPanel
    {
        #region Fields

        private readonly InvoiceRepository _invoiceRepository;
        private readonly TimeEntryStorage _timeEntryStorage;
        private readonly ISoftwareService _softwareService;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the toolbar view model.
        /// </summary>
        public new ToolbarViewModel ToolbarViewModel
        {
            get => toolbarViewModel;
            set
            {
                // Skips the change notification when the same toolbar is assigned again.
                if (Equals(toolbarViewModel, value))
                {
                    return;
                }
                toolbarViewModel = value;
                OnPropertyChanged(nameof(ToolbarViewModel));
            }
        }

        private ToolbarViewModel toolbarViewModel;

        #endregion Properties

        #region Constructors

        public InvoicesListViewModel(InvoiceRepository invoiceRepository, TimeEntryStorage timeEntryStorage, ISoftwareService softwareService)
        {
            _invoiceRepository = invoiceRepository;
            _timeEntryStorage = timeEntryStorage;
            _softwareService = softwareService;
            this.DisplayName = "Invoices";
            IsEnabled = true;
        }

        #endregion Constructors

        #region OnMethods

        protected override void OnInitialize()
        {
            // Ties the toolbar's lifecycle to this screen; ToolbarViewModel must already be
            // assigned at this point, since the constructor does not set it.
            ToolbarViewModel.ConductWith(this);
            base.OnInitialize();
        }

        protected override async Task OnModelBindAsync()
        {
            // A not-licensed or free license adds a notice and disables the view; the update
            // notice below is checked independently of these two branches.
            if (_softwareService.LicenseService.License.IsNotLicensedVersion)
            {
                this.Notificator.AddSpecialMessage(SpecialNotify.License_NA);
                IsEnabled = false;
            }
            else if (_softwareService.LicenseService.License.IsFree)
            {
                this.Notificator.AddSpecialMessage(TsResx.License_InExpired, SpecialNotify.License_InvalidOrExpired);
                IsEnabled = false;
            }
            if (_softwareService.UpdateAvailable && !SoftwareService.DismissUpdateMessage)
            {
                this.Notificator.AddSpecialMessage(SpecialNotify.UpdateAvailable);
            }
            var data = await _invoiceRepository.LoadAll();
            var timeEntries = await _timeEntryStorage.LoadAll();
            // GroupJoin keeps every invoice in repository order, even one with no matching
            // entries; an invoice with entries of 1.5 and 2 hours gets TotalHours 3.5, and one
            // with none gets 0.
            var g = data.GroupJoin(timeEntries, invoice => invoice.InvoiceId, time => time.InvoiceId, (invoice, times) => new
            {
                invoice,
                times,
            }).ToList();
            g.ForEach(f =>
            {
                f.invoice.TotalHours = f.times.Sum(t => t.Duration.TotalHours);
            });
            this.Data = g.Select(x => x.invoice).ToBindableList();
        }

        #endregion OnMethods

        #region Methods

        public override void OpenItem(Invoice invoice)
        {
            var viewModel = IoC.Get<InvoiceViewModel>();
            viewModel.Invoice = invoice;
            IoC.Get<IWindowManager>()
                .ShowWindow(viewModel);
        }

        public override Task UdpateEntry(Invoice invoice)
        {
            return _invoiceRepository.Update(invoice);
        }

        public override async Task DeleteEntries()
        {
            // Copies the selection first, so the loop walks a fixed list while the deletes run.
            foreach (var e in this.SelectedEntries.ToList())
            {
                // Each delete completes before the refresh, so removed invoices are not shown.
                await _invoiceRepository.Delete(e);
            }
            await RefreshData();
        }

        /// <summary>
        /// Opens the selected invoices
        /// </summary>
        public void Open()
        {
            this.SelectedEntries.ForEach(OpenItem);
        }

        public async Task OpenLogs()
        {
            // Entries are fetched per selected invoice, one awaited query after another; an empty
            // selection opens the window with an empty list.
            var TimeTrackerEntries = new List<TimeTrackerEntryModel>();
            foreach (var item in this.SelectedEntries)
            {
                TimeTrackerEntries.AddRange(await _timeEntryStorage.FindByInvoiceId(item.InvoiceId));
            }
            var viewModel = IoC.Get<TimeEntryLogsListViewModel>();
            // The logs view reads this list when it binds to build its filter, so it is set before
            // the window is shown.
            viewModel.TimeTrackerEntries = TimeTrackerEntries;
            IoC
                .Get<IWindowManager>()
                .ShowWindow(viewModel);
            await Task.Yield();
        }

        #endregion Methods
    }
}
