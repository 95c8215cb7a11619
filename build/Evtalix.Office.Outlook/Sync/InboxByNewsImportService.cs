/*
 * Imports news entries as Outlook posts. Its watermark is the highest news id seen rather than a
 * date. All passes the stored LastMessageId to the service's GetNews delegate and sorts the
 * results by post date for the base import loop. After a completed run, OnSyncCompleted stores the
 * largest id in the batch. It shares the IsSyncInbox flag and display name with the message
 * importer but has order 400.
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
    public class InboxByNewsImportService : ImportServiceImpl<News, PostAdapter>
    {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly Func<Task<Services.IConnection>> _conFunc;
        private readonly Func<NewsToPostRepository> _repository;
        private readonly IProductInfo _info;

        public InboxByNewsImportService(Func<Task<Services.IConnection>> _conFunc,
                                        Func<NewsToPostRepository> repository, IProductInfo info)
        {
            this._conFunc = _conFunc;
            _repository = repository;
            _info = info;
        }

        public override bool IsEnabled => AddinSettings.IsSyncInbox;
        public override string Name => OlResx.SyncService_Progress_Inbox;
        public override int Order => 400;


        protected override IOutlookWriteOnlyRepository<News, PostAdapter> Repository => _repository();

        protected override async Task<IList<News>> All()
        {
            // The stored string goes through ToNullableId and back through ToStringId before being
            // sent.
            var lastId = AddinSettings.LastMessageId.ToNullableId();

            return (await (await _conFunc()).Sync.GetNews.Invoke(lastId.ToStringId()))
                  .OrderBy(m => m.PostDate)
                  .ToList();
        }

        protected override void OnSyncCompleted(IList<News> entities)
        {
            // The cast to int? makes Max return null on an empty batch instead of throwing, so the
            // check below skips saving; ids 41, 57 and 49 store 57.
            var maxId = entities
                       .Max(message => (int?)message.Id.ToId());

            if (!maxId.IsEmptyOrNullId())
            {
                // Settings are reloaded before the write, so only LastMessageId changes relative
                // to the stored values.
                var settings = SettingsProvider.LoadSettings<AddinSettings>();

                settings.LastMessageId = maxId.ToStringId();
                SettingsProvider.SaveSettings(settings);
            }
        }
    }
}
