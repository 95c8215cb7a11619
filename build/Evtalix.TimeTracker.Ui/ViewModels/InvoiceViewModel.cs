/*
 * Shows one invoice with its time entries and a live report preview, and saves both back. The
 * caller must assign Invoice before the screen initializes, because OnInitialize subscribes to its
 * PropertyChanged and reads its Id for the title. OnModelBindAsync loads the entries whose
 * InvoiceId matches, hooks each entry's PropertyChanged, and builds the first preview. After that,
 * any property change on the invoice or on a loaded entry rebuilds the whole report through
 * UpdateReport. Save writes the invoice, then the entries, then closes the window.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui.Code;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Repository;
using Caliburn.Micro;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class InvoiceViewModel : ViewModelBase
    {
        #region Fields

        private readonly TimeEntryStorage _timeEntryStorage;
        private readonly InvoiceRepository _invoiceRepository;
        private BindableCollection<TimeTrackerEntryModel> _entries;
        private Invoice _invoice;
        private IPreviewModel _reportPreviewModel;
        private IReport _reportModel;

        #endregion

        #region Properties

        public BindableCollection<TimeTrackerEntryModel> Entries
        {
            get { return _entries; }
            set
            {
                if (Equals(Entries, value)) return;
                _entries = value;
                OnPropertyChanged(() => Entries);
            }
        }

        public Invoice Invoice
        {
            get { return _invoice; }
            set
            {
                if (Equals(_invoice, value)) return;
                _invoice = value;
                OnPropertyChanged(() => Invoice);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves both storage fields unassigned, so loading and saving need the other constructor.
        /// </summary>
        public InvoiceViewModel() : base(true)
        {
            // Used by WPF designer
        }

        public InvoiceViewModel(TimeEntryStorage timeEntryStorage, InvoiceRepository invoiceRepository)
        {
            _timeEntryStorage = timeEntryStorage;
            _invoiceRepository = invoiceRepository;
        }

        #endregion

        #region ViewModelBase Overrides

        /// <summary>
        /// Invoice must be non-null here. Its Id feeds the window title, while its InvoiceId is the
        /// key later used to load the entries.
        /// </summary>
        protected override void OnInitialize()
        {
            // Needs to be set prior modelbind happens
            Invoice.PropertyChanged += (sender, args) =>
            {
                UpdateReport();
            };

            DisplayName = $"Invoice #{Invoice.Id}";
            base.OnInitialize();
        }

        protected override async Task OnModelBindAsync()
        {
            //load data
            var entries = await _timeEntryStorage.FindByInvoiceId(Invoice.InvoiceId);

            // Each loaded entry gets its own handler, so editing any field of any entry rebuilds
            // the full report.
            Entries = entries.ToBindableList();
            Entries.ForEach(e =>
            {
                e.PropertyChanged += (sender, args) => { UpdateReport(); };
            });

            // Builds the initial preview once all entries are loaded, since the handlers only fire
            // on later changes.
            UpdateReport();

            await base.OnModelBindAsync();
        }

        #endregion

        #region Methods

        protected void UpdateReport()
        {
            // Replaces the preview with a freshly built report on every call; nothing is updated
            // incrementally.
            ReportPreviewModel = CreatePreviewModel(Entries);
        }

        protected IPreviewModel CreatePreviewModel(IEnumerable<TimeTrackerEntryModel> source)
        {
            // The data source is a one-item list holding this view model, so the report reads its
            // data from this object's properties. RequestParameters = false stops the preview from
            // prompting for report parameters.
            var report = new InvoiceReport()
            {
                DataSource = new List<InvoiceViewModel>{this}
                ,RequestParameters = false
            };
            // ReportModel is assigned before the document is generated, so its change notification
            // is raised first.
            ReportModel = report;
            var source2print = new XtraReportPreviewModel(report);

            // Generates the report pages before the preview model is returned to UpdateReport.
            report.CreateDocument();

            return source2print;
        }

        /// <summary>
        /// Writes the invoice first, then all entries; the window closes after both writes.
        /// </summary>
        public async Task Save()
        {
            // If either update throws, TryClose is skipped and the window stays open.
            await _invoiceRepository.Update(Invoice);
            await _timeEntryStorage.UpdateAll(Entries);
            TryClose();
        }

        /// <summary>
        /// Bound by the view; UpdateReport assigns a new preview here on each invoice or entry
        /// change.
        /// </summary>
        public IPreviewModel ReportPreviewModel
        {
            get { return _reportPreviewModel; }
            set
            {
                if (Equals(_reportPreviewModel, value)) return;
                _reportPreviewModel = value;
                OnPropertyChanged(() => ReportPreviewModel);
            }
        }

        public IReport ReportModel
        {
            get => _reportModel;
            set
            {
                if (Equals(_reportModel, value)) return;
                _reportModel = value;
                OnPropertyChanged(() => ReportModel);
            }
        }

        #endregion
    }
}
