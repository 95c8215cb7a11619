/*
 * Imports users from the server into Outlook contacts as a one-off step. All awaits a fresh
 * connection and fetches the user list, and Repository hands the base class the Outlook contacts
 * target. After a completed sync, OnSyncCompleted turns the contacts-sync setting off and saves
 * it.
 */
using System;
using Evtalix.Services;
using Evtalix.Office.Outlook.Adapters;
using NLog;
using System.Threading.Tasks;
using System.Collections.Generic;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Model;

namespace Evtalix.Office.Outlook.Sync
{
	public class ContactsImportService : ImportServiceImpl<User, IContactAdapter>
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Invoked on every All() call, so each fetch awaits its own connection rather than one
		/// held since construction.
		/// </summary>
		private readonly System.Func<Task<IConnection>> _conFunc;

		public ContactsImportService(System.Func<Task<IConnection>> _conFunc)
		{
			this._conFunc = _conFunc;
		}

		public override bool IsEnabled => AddinSettings.IsSyncContacts;

		public override string Name => Properties.OlResx.SyncService_Progress_Contacts;

		/// <summary>
		/// Set below the customer import's 200.
		/// </summary>
		public override int Order => 100;

		protected override IOutlookWriteOnlyRepository<User, IContactAdapter> Repository => _outlookConnection.Contacts;

		protected override async Task<IList<User>> All()
		{
			return await (await _conFunc()).Sync.GetUsers();
		}

		protected override void OnSyncCompleted()
		{
			// Works on a freshly loaded settings copy, so the cleared flag is written to storage
			// by the save below.
			var settings = SettingsProvider.LoadSettings<AddinSettings>("OnSyncCompleted");
			settings.IsSyncContacts = false;
			SettingsProvider.SaveSettings(settings, "OnSyncCompleted");
			_logger.Info("Disabling contacts import... Done.");
		}
	}
}
