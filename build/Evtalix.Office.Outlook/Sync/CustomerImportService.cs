/*
 * Imports customers from the server into the Outlook customers repository as a one-off step. All
 * awaits a fresh connection and fetches the customer list, and Repository gives the base class the
 * Outlook target. OnSyncCompleted then clears the customer-sync setting and persists it.
 */
using System;
using Evtalix.Services;
using Evtalix.Office.Outlook.Adapters;
using NLog;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Evtalix.Office.Outlook.Sync
{
	public class CustomerImportService : ImportServiceImpl<Customer, ICustomerAdapter>
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Invoked on each All() call, giving every fetch its own awaited connection instead of one
		/// captured at construction.
		/// </summary>
		private readonly Func<Task<IConnection>> _conFunc;

		public CustomerImportService(Func<Task<IConnection>> _conFunc)
		{
			this._conFunc = _conFunc;
		}

		public override bool IsEnabled => AddinSettings.IsSyncCustomers;

		public override string Name => Properties.OlResx.SyncService_Progress_Customers;

		/// <summary>
		/// Set above the contacts import's 100.
		/// </summary>
		public override int Order => 200;

		protected override IOutlookWriteOnlyRepository<Customer, ICustomerAdapter> Repository => _outlookConnection.Customers;

		protected override async Task<IList<Customer>> All()
		{
			return await (await _conFunc()).Sync.GetCustomers();
		}

		protected override void OnSyncCompleted()
		{
			// Loads, changes and saves a separate settings copy so that the cleared flag is
			// persisted.
			var settings = SettingsProvider.LoadSettings<AddinSettings>("OnSyncCompleted");
			settings.IsSyncCustomers = false;
			SettingsProvider.SaveSettings(settings, "OnSyncCompleted");
			_logger.Info("Disabling customer import... Done.");
		}
	}
}
