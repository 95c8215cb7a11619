/*
 * Defines what every quick-sync job exposes: settings access, an Outlook connection, an async Sync
 * entry point, an enabled flag, a display name, a frequency and an order value. It also provides a
 * base class with defaults and a per-event-type counter. SettingsProvider and _outlookConnection
 * are settable properties, so they must be assigned before Sync runs or AddinSettings is read.
 * Subclasses call Notify to tally outcomes and log failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Office.Common.Wrappers;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Services;
using Evtalix.Services.Events;

namespace Evtalix.Office.Outlook.Sync
{
    public interface IQuickSyncService
    {
        ISettingsProvider SettingsProvider { get; set; }
        OutlookConnection _outlookConnection { get; set; }

        AddinSettings AddinSettings { get; }

        Task Sync(CancellationToken ts);

        bool IsEnabled { get; }
        string Name { get; }
        SyncFrequency Frequency { get; }
        int Order { get; }
    }

    public class SyncException : EvtalixException
    {
        public SyncException(string message) : base(message)
        {
        }
    }

    public abstract class QuickSyncServiceBase : IQuickSyncService
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public abstract Task Sync(CancellationToken ts);

        public ISettingsProvider SettingsProvider { get; set; }

        public OutlookConnection _outlookConnection { get; set; }

        /// <summary>
        /// Loads from the provider on every read instead of caching, so saved changes are seen at
        /// the next access; reading it before SettingsProvider is set throws a
        /// NullReferenceException.
        /// </summary>
        public AddinSettings AddinSettings => SettingsProvider.LoadSettings<AddinSettings>();

        public virtual string Name { get; protected set; }
        public virtual bool IsEnabled { get; } = true;
        public virtual SyncFrequency Frequency { get; protected set; }
        /// <summary>
        /// Services that don't override Order get 999; the inbox importers below override it with
        /// 300 and 400.
        /// </summary>
        public virtual int Order { get; protected set; } = 999;


        protected readonly IProgress<ProgressInfo> progress = new Progress<ProgressInfo>();

        /// <summary>
        /// Every EntityEventType value is pre-seeded with zero, so Notify can increment any type
        /// without checking for the key first.
        /// </summary>
        public readonly Dictionary<EntityEventType, int> eventsStat = Enum.GetValues(typeof(EntityEventType))
                                                                          .OfType<EntityEventType>()
                                                                          .ToDictionary(x => x, x => 0);

        protected void Notify(EntityEventType type, Exception ex = null)
        {
            // Counted whether or not an exception is passed; only a non-null exception is logged.
            eventsStat[type]++;

            if (ex != null)
                _logger.Error(ex, $"{GetType().Name}: An error while syncing item.");
        }
    }
}
