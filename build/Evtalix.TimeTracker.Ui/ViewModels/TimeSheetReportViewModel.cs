/*
 * Shows a printable timesheet preview built from time-tracker entries, a title, a date and four
 * free-text fields. Each property raises a change notification only when its value actually
 * changes. The constructor listens to those notifications and to each entry's own changes. A
 * relevant change calls UpdateReport, which builds a new TimeSheetReport over this view model and
 * publishes it through ReportPreviewModel. The first report is built when the model binds.
 */
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Caliburn.Micro;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Printing;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
	public class TimeSheetReportViewModel : ViewModelBase
	{
		private string title = "Timesheet Report";
		private DateTime date = DateTime.Today;
		private BindableCollection<TimeTrackerEntryModel> entries;
		private string field1;
		private string field2;
		private string field3;
		private string field4;

        public BindableCollection<TimeTrackerEntryModel> Entries
		{
			get { return entries; }
			set
			{
				if (Equals(Entries, value))
					return;

				entries = value;
				OnPropertyChanged(() => Entries);
			}
		}

		public string Title
		{
			get { return title; }
			set
			{
				if (string.Equals(title, value, StringComparison.Ordinal))
					return;

				title = value;
				OnPropertyChanged(() => Title);
			}
		}

		public DateTime Date
		{
			get { return date; }
			set
			{
				if (DateTime.Equals(date, value))
					return;

				date = value;
				OnPropertyChanged(() => Date);
			}
		}

		public string Field1
		{
			get { return field1; }
			set
			{
				if (string.Equals(field1, value, StringComparison.Ordinal))
					return;

				field1 = value;
				OnPropertyChanged(() => Field1);
			}
		}

		public string Field2
		{
			get { return field2; }
			set
			{
				if (string.Equals(field2, value, StringComparison.Ordinal))
					return;

				field2 = value;
				OnPropertyChanged(() => Field2);
			}
		}


		public string Field3
		{
			get { return field3; }
			set
			{
				if (string.Equals(field3, value, StringComparison.Ordinal))
					return;

				field3 = value;
				OnPropertyChanged(() => Field3);
			}
		}


		public string Field4
		{
			get { return field4; }
			set
			{
				if (string.Equals(field4, value, StringComparison.Ordinal))
					return;

				field4 = value;
				OnPropertyChanged(() => Field4);
			}
		}

		/// <summary>
		/// Parameterless constructor passes assertDesignMode to the base and wires no handlers, so
		/// property changes made through it never rebuild the report.
		/// </summary>
		public TimeSheetReportViewModel() : base(assertDesignMode: true)
		{
		}

		public TimeSheetReportViewModel(IEnumerable<TimeTrackerEntryModel> source)
		{
			Entries = source.ToBindableList();
			// Handlers are attached only to the entries present at construction, and any property
			// change on one of them rebuilds the whole report.
			Entries.ForEach(e =>
			{
				e.PropertyChanged += (sender, args) =>
				{
					UpdateReport();
				};
			});

			this.PropertyChanged += (sender, args) =>
			{
				// Field1 to Field4 are matched by their shared "Field" prefix. ReportModel and
				// ReportPreviewModel match none of these names, so setting them inside
				// UpdateReport does not start another rebuild.
				if (args.PropertyName == ExpressionExtensions.GetMemberName(this, x => x.Entries) ||
				    args.PropertyName == ExpressionExtensions.GetMemberName(this, x => x.Date) ||
				    args.PropertyName == ExpressionExtensions.GetMemberName(this, x => x.Title) ||
				    args.PropertyName.StartsWith("Field"))
				{
					UpdateReport();
				}
			};
		}

        protected override void OnInitialize()
		{
			// The caption takes the title as it is at initialization, so later Title changes
			// rebuild the report but leave DisplayName unchanged.
			DisplayName = Title;

			base.OnInitialize();
		}

		protected override async Task OnModelBindAsync()
		{
			UpdateReport();

			await base.OnModelBindAsync();
		}

		protected void UpdateReport()
		{
			ReportPreviewModel = CreatePreviewModel(Entries);
		}

		protected IPreviewModel CreatePreviewModel(IEnumerable<TimeTrackerEntryModel> source)
		{
			// A new report is created on every update and bound to a one-item list holding this
			// view model, so it reads a single record, and parameter prompts are turned off.
			ReportModel = new TimeSheetReport()
			{
				DataSource = new List<TimeSheetReportViewModel>() { this },
				RequestParameters = false,
			};

			var previewModel = new XtraReportPreviewModel(ReportModel);
			((ILink)ReportModel).CreateDocument();

			return previewModel;
		}

		public void Save()
		{
			// Save only closes the screen, and this method writes nothing.
			TryClose();
		}

		private IPreviewModel reportPreviewModel;
		public IPreviewModel ReportPreviewModel
		{
			get { return reportPreviewModel; }
			set
			{
				if (Equals(reportPreviewModel, value))
					return;

				reportPreviewModel = value;
				OnPropertyChanged(() => ReportPreviewModel);
			}
		}
		private IReport reportModel;
		public IReport ReportModel
		{
			get { return reportModel; }
			set
			{
				if (Equals(reportModel, value))
					return;

				reportModel = value;
				OnPropertyChanged(() => ReportModel);
			}
		}
	}
}
