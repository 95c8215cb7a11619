/*
 * A grid view model for time-spent entries that loads them from the store and keeps minute and
 * hour totals for all rows and for the selected rows. It also lets the user delete or update
 * entries, open logs for them, or turn the selection into an invoice. OnInitialize sets up the
 * toolbar and the subscriptions, and OnModelBindAsync then fills Data and a fresh empty selection.
 * The totals are computed on every read, so views only see new values when NotifySumValuesChanged
 * raises change notifications for them.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Resrces;
using Evtalix.TimeSpent.Ui.Messages;
using Evtalix.TimeSpent.Ui.Model;
using Evtalix.TimeSpent.Ui.Repository;
using Caliburn.Micro;
using NLog;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
	public class TimeSheetViewModel : EnhGridViewModelBase<TimeSpentEntryModel>, INotifyPanel
	{
		private readonly IEntryService _entryService;
		private readonly ISoftwareService _softwareService;
		protected readonly TimeSpentStore Store;

		private ToolbarViewModel toolbarViewModel;
		public ToolbarViewModel ToolbarViewModel
		{
			get { return toolbarViewModel; }
			set
			{
				if (toolbarViewModel == value) return;
				toolbarViewModel = value;
				NotifyOfPropertyChange(() => ToolbarViewModel);
			}
		}

		/// <summary>
		/// Only usable at design time; outside the designer this constructor throws.
		/// </summary>
		public TimeSheetViewModel()
		{
			if (!IsInDesignMode)
			{
				throw new ApplicationException();
			}

			DisplayName = "Time Sheet";
		}

		/// <summary>
		/// IsEnabled starts true here and is turned off in OnModelBindAsync when the license is
		/// free.
		/// </summary>
		public TimeSheetViewModel(TimeSpentStore store, IEntryService entryService, ISoftwareService softwareService)
		{
			Store = store;
			_entryService = entryService;
			_softwareService = softwareService;
			DisplayName = "Make a invoice";
			IsEnabled = true;
		}

		/// <summary>
		/// Summed on every read, and a null selection counts as 0; selected entries of 30 and 45
		/// minutes give 75, so SelectedHours returns 1.25.
		/// </summary>
		public double SelectedMinutes
		{
			get
			{
				if (SelectedEntries == null) return 0;

				return SelectedEntries.Sum(x => x.SpentMinutes);
			}
		}

		public double SelectedHours
		{
			get { return SelectedMinutes / 60d; }
		}

		public double SumMinutes
		{
			get
			{
				if (Data == null) return 0;

				return Data.Sum(x => x.SpentMinutes);
			}
		}

		public double SumHours
		{
			get { return SumMinutes / 60d; }
		}

		private bool isEnabled;

		public bool IsEnabled
		{
			get { return isEnabled; }
			protected set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				NotifyOfPropertyChange(() => IsEnabled);
			}
		}

		/// <summary>
		/// The toolbar is conducted and every subscription is registered in Handlers before
		/// base.OnInitialize runs; any activity update from the store starts a data refresh.
		/// </summary>
		protected override void OnInitialize()
		{
			// ReSharper disable once ImplicitlyCapturedClosure
			ToolbarViewModel.ConductWith(this);

			Store.ActiveEntriesUpdated
				.Subscribe(l => BeginRefreshData())
				.DisposeWith(Handlers);

			// Whenever SelectedEntries is replaced, the totals are re-announced and the new
			// collection's CollectionChanged is hooked, so adding or removing selected rows also
			// refreshes the totals.
			this.IfChanged(x => x.SelectedEntries)
				.Do(x =>
				{
					NotifySumValuesChanged();
					x.SelectedEntries.CollectionChanged += OnCollectionChanged;
				})
				.DisposeWith(Handlers);

			this.IfChanged(x => x.Data)
				.Do(x =>
				{
					NotifySumValuesChanged();
					x.Data.CollectionChanged += OnCollectionChanged;
				})
				.DisposeWith(Handlers);

			// ReSharper disable once ExplicitCallerInfoArgument
			base.OnInitialize();
		}

		/// <summary>
		/// All four totals are derived, so each needs its own notification whenever the underlying
		/// collections or entries change.
		/// </summary>
		private void NotifySumValuesChanged()
		{
			// ReSharper disable ExplicitCallerInfoArgument
			NotifyOfPropertyChange(() => SelectedMinutes);
			NotifyOfPropertyChange(() => SelectedHours);

			NotifyOfPropertyChange(() => SumHours);
			NotifyOfPropertyChange(() => SumMinutes);
			// ReSharper restore ExplicitCallerInfoArgument
		}

		protected override async Task OnModelBindAsync()
		{
			var entries = await Store.GetTimeSpent();

			Data = entries.ToBindableList();

			SelectedEntries = new BindableCollection<TimeSpentEntryModel>();

			// A free license shows a notice and disables the view through IsEnabled.
			if (_softwareService.LicenseService.License.IsFree)
			{
				Notificator.AddSpecialMessage(SpecialNotify.FreeVersion);
				IsEnabled = false;
			}

			if (_softwareService.UpdateAvailable && !SoftwareService.DismissUpdateMessage)
			{
				Notificator.AddSpecialMessage(SpecialNotify.UpdateAvailable);
			}
		}

		protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			NotifySumValuesChanged();
		}

		public override void OpenItem(TimeSpentEntryModel key)
		{
			_entryService.OpenEntry(key);
		}

		static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public async Task OpenLogs()
		{
			var logsListViewModel = IoC.Get<TimeEntryLogsListViewModel>();

			// The selection is copied into a list before SelectedEntries is replaced with an empty
			// collection, so the logs view keeps its own entries.
			logsListViewModel.TimeSpentEntries = SelectedEntries.ToList();
			SelectedEntries = new BindableCollection<TimeSpentEntryModel>(); // For the time being just for make it simple

			IoC.Get<IWindowManager>().ShowWindow(logsListViewModel);

			await Task.Yield();
		}

		public override async Task DeleteEntries()
		{
			// Deletes run concurrently over a snapshot of the selection, and the data is refreshed
			// only after all of them finish.
			await Task.WhenAll(SelectedEntries.ToList().Select(DeleteEntry));

			await RefreshData();
		}

		public override async Task UdpateEntry(TimeSpentEntryModel entry)
		{
			// Totals are re-announced because the update may change SpentMinutes on an entry
			// already in the grid.
			await Store.UpdateEntry(entry);

			NotifySumValuesChanged();
		}

		/// <summary>
		/// The invoice is inserted first and its InvoiceId is then copied into every selected
		/// entry, which is marked billed and saved in one UpdateAll call. After that the invoice
		/// window opens and this view closes.
		/// </summary>
		public async Task MakeInvoice()
		{
			var invoiceRepository = IoC.Get<InvoiceRepository>();
			var timeEntryStorage = IoC.Get<TimeEntryStorage>();

			var invoice = new Model.Invoice
			{
				InvoiceDate = DateTime.Now
			};
			await invoiceRepository.Insert(invoice);

			SelectedEntries.Apply(x =>
			{
				x.InvoiceId = invoice.InvoiceId;
				x.IsBilled = true;
			});
			await timeEntryStorage.UpdateAll(SelectedEntries);

			var invoice1 = IoC.Get<InvoiceViewModel>();
			invoice1.Invoice = invoice;
			IoC.Get<IWindowManager>().ShowWindow(invoice1);

			await Task.Yield();

			TryClose();
		}

		/// <summary>
		/// The entry is removed from the store and then from Data, and Data's CollectionChanged
		/// handler refreshes the totals.
		/// </summary>
		private async Task DeleteEntry(TimeSpentEntryModel k)
		{
			await Store.RemoveEntry(k);
			Data.Remove(k);
		}
	}
}
