/*
 * Runs the add-in's quick sync services, started by a one-shot timer, by manual sync requests, by
 * some setting changes, or as a full resync that first rewinds the saved sync watermarks. Each
 * start goes through StartSync, which cancels the current run through the shared cancellation
 * source, chains the new run after the previous _syncTask and then runs a before action, the sync
 * action and an after action in that order. Sync picks the enabled services whose frequency
 * divides the run counter synci, runs them by Order, publishes progress on the UI thread and
 * raises synci once per run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Autofac;
using Caliburn.Micro;
using NLog;
using Task = System.Threading.Tasks.Task;
using Timer = System.Timers.Timer;
using Evtalix.Framework.Events;

namespace Evtalix.Office.Outlook.Sync
{
    public class SyncManager : IHandle<SyncRequest>, IHandleWithTask<FullReSyncRequest>,
        IHandle<SettingChanged<AddinSettings>>, IStartable, IHandle<SettingChanged<ClientSettings>>, IHandle<AppInitialized>
    {
       /// <summary>
       /// One-shot timer (AutoReset is false); the Elapsed handler turns it back on only after its
       /// sync finishes.
       /// </summary>
       protected Timer _syncTimer;
        private readonly Func<IEnumerable<IQuickSyncService>> _syncServices;
        private readonly ISettingsProvider _settingManager;
        private readonly IEventAggregator _eventAggregator;
        private CancellationTokenSource _syncCancellationToken;
        /// <summary>
        /// Tail of the most recent sync chain; StartSync awaits it before starting the next run, so
        /// two runs never overlap.
        /// </summary>
        internal Task _syncTask;

        /// <summary>
        /// Run counter, raised by one at the end of every run whatever its outcome; a service runs
        /// when synci is a multiple of its frequency value.
        /// </summary>
        protected long synci = 1;

        private static readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A saved DoResyncOnStartupCounter below this value triggers one full resync at startup;
        /// the value is then saved, so the resync is not repeated until this number is raised.
        /// </summary>
        static int CurrentDoResyncOnStartupCounter = 2;

        public SyncManager(Func<IEnumerable<IQuickSyncService>> syncServices, ISettingsProvider settingManager,
            IEventAggregator eventAggregator)
        {
            _syncServices = syncServices;
            _settingManager = settingManager;
            _eventAggregator = eventAggregator;
        }


        /// <summary>
        /// Every-time services get 1 and always run; sometime services get 5 and run only on runs
        /// 5, 10, 15 and so on. Any other value throws inside Sync's filter, which ends the whole
        /// run through its outer catch.
        /// </summary>
        internal int GetSyncFreqValue(SyncFrequency syncFrequency)
        {
            switch (syncFrequency)
            {
                case SyncFrequency.Everytime:
                    return 1;
                case SyncFrequency.Sometime:
                    return 5;
                default:
                    throw new ArgumentOutOfRangeException(nameof(syncFrequency), syncFrequency, null);
            }
        }

        public async Task Sync(CancellationToken ts, IProgress<ProgressInfo> progress = null)
        {
            var syncProgress = new SyncServiceProgressInfo()
            {
                Subject = "Sync started.",
                Completed = false,
                Total = 1,
                Processed = 0
            };

            try
            {
                var list = _syncServices
                    .Invoke()
                    .Where(x =>
                    {
                        if (!x.IsEnabled)
                        {
                            _logger.Trace($"{x.GetType().Name} sync service is disabled.");
                            return false;
                        }

                        int syncFreqI = GetSyncFreqValue(x.Frequency);
                        //Causes DevideByZero exception.
                        syncFreqI = syncFreqI == 0 ? 1 : syncFreqI;

                        // For example, with synci 3 a Sometime service gives 3 % 5 = 3 and is
                        // skipped; with synci 5 it gives 0 and runs.
                        if ((synci % syncFreqI) != 0)
                        {
                            return false;
                        }

                        return true;
                    })
                    .OrderBy(x => x.Order)
                    .ToList();

                // Total counts only the services picked for this run, so Processed, raised before
                // each one, runs from 1 to Total.
                syncProgress.Total = list.Count;

                _eventAggregator.BeginPublishOnUIThread(syncProgress);

                _logger.Info("Sync started.");

                foreach (var syncService in list)
                {
                    syncProgress.Processed++;

                    try
                    {
                        var progressLabel = OlResx.SyncService_Progress_Syncing;
                        syncProgress.Subject = progressLabel + " " + syncService.Name + "...";
                        _eventAggregator.BeginPublishOnUIThread(syncProgress);

                        // A task sync service gets the shared progress object so it can report
                        // finer detail while it runs; that detail is cleared again after each
                        // service.
                        if (syncService is TaskSyncService t)
                        {
                            t.SyncProgressInfo = syncProgress;
                        }

                        // Wrapped so the service's sync is logged together with its memory use.
                        await _logger.DoAndEstimateMemoryUsage(() => syncService.Sync(ts), syncService.Name + " sync service");
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation and missing configuration end the whole run and reach the
                        // outer handlers; any other error is recorded and the loop goes on to the
                        // next service.
                        throw;
                    }
                    catch (NotConfiguredException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        syncProgress.OnErrorOccurred(e);
                        _logger.Error(e, $"{syncService} service throw exception.");

                        EvtalixApplication.Telemetry.TrackAsCriticalException(e);
                    }

                    syncProgress.SubSubject = string.Empty;
                    // Checked between services, so a cancel is honoured even when a service
                    // returned without looking at the token.
                    ts.ThrowIfCancellationRequested();
                }

                // Reached only when every selected service was tried without cancellation or a
                // configuration error.
                OutlookExtensions.ReleaseCOMObjects();

                syncProgress.OnCompleted();

                _logger.Info("Sync completed");
            }
            catch (OperationCanceledException)
            {
                _logger.Info("Sync was cancelled.");

                syncProgress.OnCancelled();
            }
            catch (Exception e)
            {
                _logger.Error(e, "An exception occurred while syncing.");
                syncProgress.OnErrorOccurred(e);
                EvtalixApplication.Telemetry.TrackAsCriticalException(e);
            }
            finally
            {
                // Runs after success, cancellation or error alike, so the final state is always
                // published and synci always moves on; a cancelled or failed run still counts
                // toward the frequency schedule.
                syncProgress.OnCompleted();

                _eventAggregator.BeginPublishOnUIThread(syncProgress);
                synci++;
            }
        }

        public void Start()
        {
            AddinSettings settings = _settingManager.LoadSettings<AddinSettings>("Start");

            // The interval comes from QuickSyncEvery; a later AddinSettings change updates it in
            // the SettingChanged handler.
            _syncTimer = new Timer(settings.QuickSyncEvery.TotalMilliseconds);
            _syncTimer.AutoReset = false;
            _syncTimer.Elapsed += (sender, args) =>
            {
                // Re-enabled from the current settings, so quick sync disabled while the run was
                // in progress stays off.
                SyncTimerOnElapsed().ContinueWith(t => _syncTimer.Enabled = _settingManager.LoadSettings<AddinSettings>("Start").IsQuickSyncEnabled);
            };

            // The timer starts only when quick sync is enabled.
            _syncTimer.Enabled = settings.IsQuickSyncEnabled;
            
            if (!settings.IsQuickSyncEnabled)
            {
                _logger.Debug("Sync is disabled.");
            }
        }

        internal Task SyncTimerOnElapsed()
        {
            // Timer runs do not cancel a run in progress; they are skipped while one is active.
            return StartSync(cancelRunning: false);
        }

        public void Handle(SyncRequest message)
        {
            // Runs on the thread pool so the handler returns at once; the resulting task is not
            // awaited.
            Task.Run(() =>
            {
                // Setting synci to 5 makes the next run a multiple of every frequency, so a manual
                // request includes all enabled services; it is set in before, once the cancelled
                // run has counted itself.
                StartSync(null, ts => Sync(ts, message.Progress), null, () => synci = GetSyncFreqValue(SyncFrequency.Sometime), cancelRunning: true);
            });
        }

        public void Handle(SettingChanged<AddinSettings> message)
        {
            // New interval and enabled state take effect at once, without waiting for the next
            // run.
            _syncTimer.Interval = message.NewValue.QuickSyncEvery.TotalMilliseconds;
            _syncTimer.Enabled = message.NewValue.IsQuickSyncEnabled;

            if (message.OldValue.IsSyncQueries != message.NewValue.IsSyncQueries)
            {
                // A change of IsSyncQueries starts a full run at once, cancelling any run in
                // progress; synci is set in before, once the cancelled run has counted itself.
                StartSync(null, null, null, () => synci = GetSyncFreqValue(SyncFrequency.Sometime), true);
            }
        }

        /// <summary>
        /// Full resync: the before action rewinds the saved watermarks after any earlier run has
        /// ended and before this run's Sync starts, and the awaited task ends only when the whole
        /// chain has finished.
        /// </summary>
        public async Task Handle(FullReSyncRequest message)
        {
            await StartSync(message.Progress, null, null,
            () =>
            {
                synci = GetSyncFreqValue(SyncFrequency.Sometime);

                var sa = _settingManager.LoadSettings<AddinSettings>("Handle");
                var ss = _settingManager.LoadSettings<Evtalix.Services.ServiceSettings>("Handle");

                #region Full
                sa.IsSyncContacts = true;
                sa.IsSyncCustomers = true;
                // Clearing the last message id and moving the dates back lets the following sync
                // fetch older items again.
                sa.LastMessageId = null;

                // Without a restricted period the watermarks go back to the earliest date;
                // otherwise to today minus the period, and any period other than year, six or
                // three months falls back to one month.
                DateTime postDate = DateTime.MinValue.ToUniversalTime();
                if (ss.IsSyncRestrictPeriodEnabled)
                {
                    if (ss.SyncRestrictPeriod == SyncRestrictPeriod.Year)
                        postDate = DateTime.Today.AddYears(-1);
                    else if (ss.SyncRestrictPeriod == SyncRestrictPeriod.SixMonths)
                        postDate = DateTime.Today.AddMonths(-6);
                    else if (ss.SyncRestrictPeriod == SyncRestrictPeriod.ThreeMonths)
                        postDate = DateTime.Today.AddMonths(-3);
                    else
                        postDate = DateTime.Today.AddMonths(-1);
                }

                sa.LastMessagePostDate = postDate;

                sa.LastSuccessfullInboxSync = postDate;
                sa.LastSuccessfullTaskSync = postDate;
                sa.LastSuccessfullQueryTaskSync = postDate;
                _settingManager.SaveSettings(sa, "Handle");
                #endregion
            }, true);
        }

        /// <summary>
        /// Chains a new sync run after the current one. With cancelRunning false an active run
        /// makes the call a no-op that only calls after; otherwise the current run is cancelled and
        /// the new one waits for it to finish.
        /// </summary>
        internal Task StartSync(
            IProgress<ProgressInfo> progress = null,
            Func<CancellationToken, Task> action = null, Action after = null, Action before = null, bool cancelRunning = true)
        {
            if (!cancelRunning)
            {
                // Runs only when no earlier sync task exists or it has finished.
                if (!_syncTask?.IsCompleted ?? false)
                {
                    _logger.Trace("#{0}: Skipping sync request. Sync in progress.", Task.CurrentId);
                    after?.Invoke();
                    return Task.FromResult(true);
                }
            }

            //cancel previous sync
            try
            {
                // The previous source may already be disposed by its own chain; the disposal
                // exception is ignored.
                _syncCancellationToken?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            // create new cancellation source
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            // create new action
            action = action ?? (t => Sync(t, progress));

            // Stored before the new run starts so the next StartSync can cancel this one.
            _syncCancellationToken = tokenSource;

            var lastSync = _syncTask;
            _syncTask = Task.Run(async () =>
            {
                try
                {
                    if (lastSync != null)
                    {
                        // Failures or cancellation of the earlier run are only traced and do not
                        // stop this run.
                        await Task.WhenAll(lastSync);
                    }
                }
                catch (OperationCanceledException)
                {
                    //skip
                }
                catch (Exception e)
                {
                    _logger.Trace(e, "#{0}: Cancelled prev #{1} with exception.", Task.CurrentId, lastSync?.Id);
                }

                //tasks in sync are not necessarily parent to this one
                _logger.Trace("#{0}: Starting sync.", Task.CurrentId);

                // Runs after the earlier run's finally has raised synci, so a value set here is
                // the one this run's filter sees.
                before?.Invoke();

                //execute sync with progress
                await action(token);
                

            }, token).ContinueWith(task =>
            {
                // Runs only when the sync body faulted; otherwise this continuation is cancelled
                // and the chain goes on.
                EvtalixApplication.Telemetry.TrackAsCriticalException(task.Exception);

            }, TaskContinuationOptions.OnlyOnFaulted).ContinueWith(task =>
            {
                // Tied to this run's token with lazy cancellation: it waits for the previous step,
                // and it does not call after once this run has been cancelled by a newer request.
                after?.Invoke();

            }, token, TaskContinuationOptions.LazyCancellation, TaskScheduler.Current).ContinueWith(task =>
            {
                tokenSource?.Dispose();

                tokenSource = null;
            }, token, TaskContinuationOptions.LazyCancellation, TaskScheduler.Current);

            _logger.Trace("#{0}: sync task created.", _syncTask.Id);

            // The returned task is the end of the whole continuation chain, so awaiting it waits
            // for after and the disposal step as well.
            return _syncTask;
        }

        public void Handle(SettingChanged<ClientSettings> message)
        {
            // Any client settings change resets the store on a background thread; no sync is
            // started here.
            _eventAggregator.PublishOnBackgroundThread(new ResetStoreRequest());
        }

        public void Handle(AppInitialized message)
        {
            var ss = _settingManager.LoadSettings<AddinSettings>("Handle");

            if (ss.DoResyncOnStartupCounter < CurrentDoResyncOnStartupCounter)
            {
                _logger.Debug($"CurrentDoResyncOnStartupCounter is {CurrentDoResyncOnStartupCounter}");
                _logger.Debug($"DoResyncOnStartupCounter is {ss.DoResyncOnStartupCounter}");


                _logger.Debug("ReSync requested");

                Task.Run(async () =>
                {
                    //In case at the beginning there are some local datamodel replace occuring,
                    //then its important to delay the sync.
                    await Task.Delay(7000);
                    // The counter is saved before the resync starts, so a resync that fails or is
                    // interrupted is not repeated at the next startup.
                    _settingManager.UpdateSettings<AddinSettings>(x => x.DoResyncOnStartupCounter = CurrentDoResyncOnStartupCounter, "Handle");
                    await Handle(new FullReSyncRequest());
                });


            }
        }
    }
}
