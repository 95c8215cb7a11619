/*
 * Shows one invoice with its time entries and keeps a report preview in step with any edit to
 * them. Invoice must be assigned before initialization, because OnInitialize reads it and
 * subscribes to its changes. Binding loads the entries whose InvoiceId matches the invoice,
 * subscribes to each one and builds the first preview. After that, any property change on the
 * invoice or on a loaded entry calls UpdateReport, which rebuilds both the report and its preview.
 * Save writes the invoice and then the entries before closing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using m = Evtalix.TimeSpent.Ui.Model;
using Evtalix.Framework.Ui;
using Evtalix.TimeSpent.Ui.Model;
using Evtalix.TimeSpent.Ui.Repository;
using Caliburn.Micro;
using DevExpress.XtraReports;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
	public class InvoiceViewModel : ViewModelBase
	{
		private readonly TimeEntryStorage _timeEntryStorage;
		private readonly InvoiceRepository _invoiceRepository;

		private BindableCollection<m.TimeSpentEntryModel> _entries;
		private m.Invoice _invoice;

		public BindableCollection<m.TimeSpentEntryModel> Entries
		{
			get => _entries;
			set
			{
				if (_entries == value) return;
				_entries = value;
				NotifyOfPropertyChange(nameof(Entries));
			}
		}

		public m.Invoice Invoice
		{
			get => _invoice;
			set
			{
				if (_invoice == value) return;
				_invoice = value;
				NotifyOfPropertyChange(nameof(Invoice));
			}
		}

		public InvoiceViewModel() : base(true)
		{
		}

		public InvoiceViewModel(TimeEntryStorage timeEntryStorage, InvoiceRepository invoiceRepository)
		{
			_timeEntryStorage = timeEntryStorage;
			_invoiceRepository = invoiceRepository;
		}

		protected override void OnInitialize()
		{
			// Any change to any invoice property rebuilds the whole report; a null Invoice makes
			// this line throw.
			Invoice.PropertyChanged += (sender, args) => UpdateReport();

			DisplayName = $"Invoice #{Invoice.Id}";

			base.OnInitialize();
		}

		protected override async Task OnModelBindAsync()
		{
			// Entries is replaced by a fresh list, and handlers are attached only to the entries
			// present at this point.
			Entries = (await _timeEntryStorage.FindByInvoiceId(Invoice.InvoiceId)).ToBindableList();
			Entries.ForEach(e => e.PropertyChanged += (sender, args) => UpdateReport());

			// Builds the initial preview so the view has a report before any edit happens.
			UpdateReport();
			
			await base.OnModelBindAsync();
		}

		protected void UpdateReport()
		{

			// Each call creates a new report and preview model, raising change notifications for
			// both ReportModel and ReportPreviewModel.
			ReportPreviewModel = CreatePreviewModel(Entries);

		}

		public class InvoiceCollectionReportModel : Collection<InvoiceReportModel>
		{

		}

		public class InvoiceReportModel
		{

			public m.Invoice Data { get; set; }

			public IEnumerable<m.TimeSpentEntryModel> Entries { get; set; }
		}

		protected DevExpress.Xpf.Printing.IPreviewModel CreatePreviewModel(
			IEnumerable<TimeSpentEntryModel> source)
		{
			// The data source is a one-item collection pairing the current invoice with the given
			// entries; RequestParameters false keeps the preview from prompting for report
			// parameters.
			ReportModel = new InvoiceReport()
			{
				DataSource = new InvoiceCollectionReportModel()
				{
					new InvoiceReportModel()
					{
						Data = Invoice,
						Entries = source
					}
				},
				RequestParameters = false
			};

			var previewModel = new DevExpress.Xpf.Printing.XtraReportPreviewModel(ReportModel);

			ReportModel.CreateDocument();

			return previewModel;
		}

		/// <summary>
		/// The invoice is stored before the entries, and the window closes only after both awaits
		/// finish; if either call throws, TryClose is not reached.
		/// </summary>
		public async void Save()
		{
			await _invoiceRepository.Update(Invoice);
			await _timeEntryStorage.UpdateAll(Entries);

			TryClose();
		}

		private DevExpress.Xpf.Printing.IPreviewModel _userDataXtraReportPreviewModel;

		public DevExpress.Xpf.Printing.IPreviewModel ReportPreviewModel
		{
			get { return _userDataXtraReportPreviewModel; }
			set
			{
				if (_userDataXtraReportPreviewModel != value)
				{
					_userDataXtraReportPreviewModel = value;
					NotifyOfPropertyChange(nameof(ReportPreviewModel));
				}
			}
		}

		private IReport _userDataXtraReport;

		public IReport ReportModel
		{
			get { return _userDataXtraReport; }
			set
			{
				if (_userDataXtraReport != value)
				{
					_userDataXtraReport = value;
					NotifyOfPropertyChange(nameof(ReportModel));
				}
			}
		}
	}
}
