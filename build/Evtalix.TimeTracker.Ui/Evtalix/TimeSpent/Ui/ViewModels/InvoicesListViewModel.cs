/*
 * Shows the invoice grid, with each invoice's total hours summed from its time entries. On binding
 * it checks the license and update state, then loads invoices and time entries from their two
 * stores and joins them in memory before assigning Data. Open and OpenLogs act on SelectedEntries,
 * resolving view models through IoC and showing them as windows. Edits and deletions go through
 * InvoiceRepository, and deletion reloads the grid afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using Evtalix.Resrces;
using Evtalix.TimeSpent.Ui.Model;
using Evtalix.TimeSpent.Ui.Repository;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
    public class InvoicesListViewModel : EnhGridViewModelBase<Invoice>
    {
        private readonly InvoiceRepository _invoiceRepository;
        private readonly TimeEntryStorage _timeEntryStorage;
        private readonly ISoftwareService _softwareService;

        private ToolbarViewModel _toolbarViewModel;
        public ToolbarViewModel ToolbarViewModel
        {
            get => _toolbarViewModel;
            set
            {
                if (_toolbarViewModel != value)
                {
                    _toolbarViewModel = value;
                    NotifyOfPropertyChange(nameof(ToolbarViewModel));
                }
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            protected set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public InvoicesListViewModel(InvoiceRepository invoiceRepository, TimeEntryStorage timeEntryStorage, ISoftwareService softwareService)
        {
            _invoiceRepository = invoiceRepository;
            _timeEntryStorage = timeEntryStorage;
            _softwareService = softwareService;
            DisplayName = "Invoices";

            IsEnabled = true;
        }

        protected override async Task OnModelBindAsync()
        {
            // ToolbarViewModel must already be assigned before binding, because it is used here
            // with no null check.
            ToolbarViewModel.ConductWith(this);

            // A free license only posts the message and disables the view; the data below still
            // loads.
            if (_softwareService.LicenseService.License.IsFree)
            {
                Notificator.AddMessage(TsResx.License_InExpired);
                IsEnabled = false;
            }

            if (_softwareService.UpdateAvailable && !SoftwareService.DismissUpdateMessage)
            {
                Notificator.AddSpecialMessage(SpecialNotify.Update);
            }

            var entries = await _invoiceRepository.LoadAll();
            var timeEntries = await _timeEntryStorage.LoadAll();

            // Time entries are matched on their nullable InvoiceId, so entries with a null
            // InvoiceId join no invoice. An invoice with no entries still gets an empty group.
            var result = entries.GroupJoin(timeEntries, invoice => (int?)invoice.InvoiceId, time => time.InvoiceId,
                (invoice, times) => new {invoice, times}).ToList();

            // For example, entries of 2.5 and 1.5 hours give TotalHours 4; an empty group sums to
            // 0.
            result.ForEach(f => f.invoice.TotalHours = f.times.Sum(t => t.SpentHours));

            Data = result.Select(g => g.invoice).ToBindableList();
        }

        public override void OpenItem(Invoice invoice)
        {
            var viewModel = IoC.Get<InvoiceViewModel>();
            viewModel.Invoice = invoice;
            IoC.Get<IWindowManager>().ShowWindow(viewModel);
        }

        public override Task UdpateEntry(Invoice invoice)
        {
            return _invoiceRepository.Update(invoice);
        }

        public override async Task DeleteEntries()
        {
            // Delete calls are awaited one at a time, so RefreshData starts after they finish.
            foreach (var e in SelectedEntries.ToList())
            {
                await _invoiceRepository.Delete(e);
            }
            await RefreshData();
        }

        public void Open()
        {
            // Each selected invoice opens in its own window.
            SelectedEntries.ForEach(OpenItem);
        }

        public async Task OpenLogs()
        {
            var list = new List<TimeSpentEntryModel>();

            // Lookups run one after another, so the combined list keeps the selection order.
            foreach (var invoice in SelectedEntries)
            {
                var entries = await _timeEntryStorage.FindByInvoiceId(invoice.InvoiceId);
                list.AddRange(entries);
            }

            var viewModel = IoC.Get<TimeEntryLogsListViewModel>();
            viewModel.TimeSpentEntries = list;
            IoC.Get<IWindowManager>().ShowWindow(viewModel);
            await Task.Yield();
        }
    }
}
