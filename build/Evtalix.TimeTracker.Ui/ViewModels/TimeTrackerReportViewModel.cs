/*
 * Builds a filtered time-tracking report preview for a date range and a set of companies.
 * OnModelBindAsync loads every stored entry and keeps those inside the inclusive DateFrom to
 * DateTo range whose company is selected. It then calls UpdateReport, which rebuilds the
 * DevExpress report and its preview model. The company list and its all-selected default are built
 * only on the first bind; later changes to the dates or the selection run RefreshData through
 * subscriptions set up in OnInitialize. The license state decides whether the report carries a
 * watermark and whether the export, watermark and send controls are shown.
 */
namespace Evtalix.TimeTracker.Ui.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows;
	using Caliburn.Micro;
	using DevExpress.Xpf.Printing;
	using Framework;
	using Framework.Common;
	using Framework.Extensions;
	using Framework.Ui;
	using Framework.Ui.Events;
	using Model;
	using Repository;

	public class TimeTrackerReportViewModel : ViewModelBase
	{
		private readonly TimeEntryStorage _timeEntryStorage;
		private readonly ILicenseService _licenseService;
		private readonly IEventAggregator _eventAggregator;

		/// <summary>
		/// Report rows after filtering; by the time they are shown, null or empty company names
		/// have been replaced by the "[Empty]" label.
		/// </summary>
		private BindableCollection<TimeTrackerEntryModel> _entries;
		private BindableCollection<string> _companies;

		/// <summary>
		/// Holds the chosen company names as objects and is matched with Contains, so string value
		/// equality decides whether an entry's company is selected.
		/// </summary>
		private IList<object> _selectedCompanies;
		private DateTime? _dateFrom;
		private DateTime? _dateTo;
		private bool _isSetWatermarkVisible;
		private bool _isExportVisible;
		private bool _isSendVisible;
		private IPreviewModel _reportPreviewModel;
		private TimeTrackerReport _reportModel;

		public TimeTrackerReportViewModel()
			: base(true)
		{
		}

		public TimeTrackerReportViewModel(
			TimeEntryStorage timeEntryStorage,
			ILicenseService licenseService,
			IEventAggregator eventAggregator)
		{
			_timeEntryStorage = timeEntryStorage;
			_licenseService = licenseService;
			_eventAggregator = eventAggregator;
		}

		public BindableCollection<TimeTrackerEntryModel> Entries
		{
			get => _entries;
			set
			{
				if (Equals(Entries, value))
				{
					return;
				}

				_entries = value;
				OnPropertyChanged(() => Entries);
			}
		}

		public BindableCollection<string> Companies
		{
			get => _companies;
			set
			{
				if (Equals(Companies, value))
				{
					return;
				}

				_companies = value;
				OnPropertyChanged(() => Companies);
			}
		}

		public IList<object> SelectedCompanies
		{
			get => _selectedCompanies;
			set
			{
				if (Equals(SelectedCompanies, value))
				{
					return;
				}

				_selectedCompanies = value;
				OnPropertyChanged(() => SelectedCompanies);
			}
		}

		public DateTime? DateFrom
		{
			get => _dateFrom;
			set
			{
				if (Equals(DateFrom, value))
				{
					return;
				}

				_dateFrom = value;
				OnPropertyChanged(() => DateFrom);
			}
		}

		public DateTime? DateTo
		{
			get => _dateTo;
			set
			{
				if (Equals(DateTo, value))
				{
					return;
				}

				_dateTo = value;
				OnPropertyChanged(() => DateTo);
			}
		}

		protected override void OnInitialize()
		{
			// The default range runs from one month back to tomorrow at midnight, so entries made
			// today with a time of day still pass the inclusive upper bound. If today is the 15th,
			// the range runs from the 15th of last month to the 16th at 00:00.
			DateFrom = DateTime.Today.AddMonths(-1);
			DateTo = DateTime.Today.AddDays(1);

			// Each subscription is disposed with Handlers, which ties its lifetime to this view
			// model.
			this.IfChanged(property => property.DateFrom)
				.DoTask(RefreshData)
				.DisposeWith(Handlers);

			this.IfChanged(property => property.DateTo)
				.DoTask(RefreshData)
				.DisposeWith(Handlers);

			this.IfChanged(property => property.SelectedCompanies)
				.DoTask(RefreshData)
				.DisposeWith(Handlers);

			base.OnInitialize();
		}

		protected override async Task OnModelBindAsync()
		{
			// The :d format uses the current culture's short date pattern, and a null date prints
			// as an empty string.
			DisplayName = $"Time Tracker Report. From {DateFrom:d} to {DateTo:d}.";

			// Companies stays non-null after the first bind, so a later change of dates does not
			// rebuild the company list or reset the selection.
			if (Companies == null)
			{
				IList<TimeTrackerEntryModel> entries = await _timeEntryStorage.LoadAll();

				Companies = entries
					.Where(t => t.EntryDate >= DateFrom && t.EntryDate <= DateTo)
					.GroupBy(g => g.Company)
					.Select(g => string.IsNullOrEmpty(g.Key) ? "[Empty]" : g.Key)
					.ToBindableList();

				SelectedCompanies = Companies.Cast<object>().ToList();
			}

			// Entries come from a fresh load on every bind, separate from the load used for the
			// company list.
			IList<TimeTrackerEntryModel> items = await _timeEntryStorage.LoadAll();
			Entries = items
				.Where(t => t.EntryDate >= DateFrom && t.EntryDate <= DateTo)
				.Where(x => SelectedCompanies.Contains(string.IsNullOrEmpty(x.Company) ? "[Empty]" : x.Company))
				.ToBindableList();

			// Writes the label onto the filtered models themselves, so the report prints "[Empty]"
			// instead of a blank.
			Entries.Where(x => string.IsNullOrEmpty(x.Company))
				.Apply(x => x.Company = "[Empty]");

			UpdateReport();
			await base.OnModelBindAsync();
		}

		protected void UpdateReport()
		{
			ReportPreviewModel = CreatePreviewModel(Entries);
		}

		protected IPreviewModel CreatePreviewModel(IEnumerable<TimeTrackerEntryModel> source)
		{
			// The report's data source is this view model, so the report reads its data from this
			// object's properties.
			ReportModel = new TimeTrackerReport
			{
				DataSource = new List<TimeTrackerReportViewModel> { this },
				RequestParameters = false,
			};

			ReportModel.FromDate.Value = DateFrom;
			ReportModel.ToDate.Value = DateTo;

			var previewModel = new XtraReportPreviewModel(ReportModel)
			{
				IsDocumentMapVisible = false,
				IsSaveButtonVisible = false,
			};

			// A free license gets a red diagonal "NOT ACTIVATED" watermark, hides the export,
			// watermark and send controls, and publishes a ShowAboutEvent on the UI thread; every
			// rebuild repeats this.
			if (_licenseService.License.IsFree)
			{
				ReportModel.WriteWatermark(
					text: "NOT ACTIVATED",
					watermarkTextColor: Color.Red,
					fontSize: 40,
					direction: DevExpress.XtraPrinting.Drawing.DirectionMode.ForwardDiagonal,
					opacity: 150);

				IsExportVisible = IsSetWatermarkVisible = IsSendVisible = false;
				_eventAggregator.BeginPublishOnUIThread(new ShowAboutEvent());
			}
			else
			{
				IsExportVisible = IsSetWatermarkVisible = IsSendVisible = true;
			}

			// Runs after the date parameters and the watermark are set, so the generated pages
			// include them.
			ReportModel.CreateDocument();

			return previewModel;
		}

		public bool IsSetWatermarkVisible
		{
			get => _isSetWatermarkVisible;
			set
			{
				if (_isSetWatermarkVisible == value)
				{
					return;
				}

				_isSetWatermarkVisible = value;
				OnPropertyChanged(() => IsSetWatermarkVisible);
			}
		}

		public bool IsExportVisible
		{
			get => _isExportVisible;
			set
			{
				if (_isExportVisible == value)
				{
					return;
				}

				_isExportVisible = value;
				OnPropertyChanged(() => IsExportVisible);
			}
		}

		public bool IsSendVisible
		{
			get => _isSendVisible;
			set
			{
				if (_isSendVisible == value)
				{
					return;
				}

				_isSendVisible = value;
				OnPropertyChanged(() => IsSendVisible);
			}
		}

		public IPreviewModel ReportPreviewModel
		{
			get => _reportPreviewModel;
			set
			{
				if (Equals(_reportPreviewModel, value))
				{
					return;
				}

				_reportPreviewModel = value;
				OnPropertyChanged(() => ReportPreviewModel);
			}
		}

		public TimeTrackerReport ReportModel
		{
			get => _reportModel;
			set
			{
				if (Equals(_reportModel, value))
				{
					return;
				}

				_reportModel = value;
				OnPropertyChanged(() => ReportModel);
			}
		}

		/// <summary>
		/// Apply all parameters for db request from ui and refresh data on window
		/// </summary>
		public void ApplyFilters()
		{
			BeginRefreshData();
		}
	}
}
