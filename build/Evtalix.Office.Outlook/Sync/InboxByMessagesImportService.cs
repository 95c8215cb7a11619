/*
 * Imports project messages from the service as Outlook posts. All fetches messages dated from the
 * saved inbox watermark, or from six months ago when none is saved, and sorts them oldest first.
 * The base import loop writes each message through MessagesToPostRepository. Afterwards,
 * OnSyncCompleted moves the watermark to one second after the newest message's post date. Enabled
 * by the IsSyncInbox setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Office.Outlook.Repositories;
using static Evtalix.Office.Outlook.Suppressor;
using Evtalix.Services;
using NLog;

namespace Evtalix.Office.Outlook.Sync
{
    public class InboxByMessagesImportService : ImportServiceImpl<Message, PostAdapter>
    {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly Func<Task<Services.IConnection>> _conFunc;
        private readonly Func<MessagesToPostRepository> _repository;
        private readonly IProductInfo _info;

        public InboxByMessagesImportService(Func<Task<Services.IConnection>> _conFunc,
                                            Func<MessagesToPostRepository> repository, IProductInfo info)
        {
            this._conFunc = _conFunc;
            _repository = repository;
            _info = info;
        }

        public override bool IsEnabled => AddinSettings.IsSyncInbox;
        public override string Name => OlResx.SyncService_Progress_Inbox;
        public override int Order => 300;

        /// <summary>
        /// The factory is invoked on every read, which the base loop does once for the suppression
        /// scope and once per entity.
        /// </summary>
        protected override IOutlookWriteOnlyRepository<Message, PostAdapter> Repository => _repository();

        protected override async Task<IList<Message>> All()
        {
            // A null or MinValue watermark both mean no earlier sync; in that case, a run on the
            // 15th of a month fetches from the 15th six months earlier.
            var fromDate = AddinSettings.LastSuccessfullInboxSync ?? DateTime.MinValue;
            if (AddinSettings.LastSuccessfullInboxSync is null ||
                AddinSettings.LastSuccessfullInboxSync == DateTime.MinValue)
            {
                fromDate = DateTime.Today.AddMonths(-6);
            }

            var connection = await _conFunc();

            var messages = await connection.Sync.GetMessagesFromDate(fromDate);

            // Sorted ascending, so posts are created oldest first.
            return messages
                  .OrderBy(m => m.PostDate)
                  .ToList();
        }

        protected override void OnSyncCompleted(IList<Message> entities)
        {
            // Picks the newest message by PostDate; an empty batch gives null and leaves the
            // watermark unchanged.
            var first = entities
                       .OrderByDescending(message => message.PostDate)
                       .FirstOrDefault();

            if (first != null)
            {
                // Settings are reloaded right before saving, so only the watermark changes
                // relative to the stored values.
                var settings = SettingsProvider.LoadSettings<AddinSettings>();
                // The extra second moves the next lower bound past the newest imported message: a
                // last post at 10:15:30 makes the next run fetch from 10:15:31.
                settings.LastSuccessfullInboxSync = first.PostDate.AddSeconds(1);
                SettingsProvider.SaveSettings(settings);
            }
        }
    }
}
