using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Properties;
using Evtalix.TimeTracker.Ui.Repository;
using NLog;

namespace Evtalix.TimeTracker.Ui
{
    /// <summary>
    /// Keeps the running timers, one per entry key, and the time entries in the SQLite store. A
    /// running entry gains the time between its pings; an entry nobody pinged for PingTimeout
    /// seconds is stopped without the unpinged time. Running entries are saved every AutoSaveTimeout
    /// seconds, so a crash loses at most that much tracked time.
    /// </summary>
    public class TimeTrackerStore : IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static readonly Logger TimeTrackerLogger = LogManager.GetLogger(TimeTrackerModule.TimeTrackerEventsLoggerName);

        /// <summary>
        /// Seconds an entry stays running without a ping; the add-in pings open items every 40
        /// seconds.
        /// </summary>
        public const int PingTimeout = 120;

        public const int AutoSaveTimeout = 180;

        private readonly TimeEntryStorage _storage;
        private readonly TimeEntryLogRepository _timeEntryLogRepository;
        private readonly ConcurrentDictionary<int, TimeTrackerEntryModel> _activeEntries =
            new ConcurrentDictionary<int, TimeTrackerEntryModel>();
        private readonly IDisposable _timers;

        /// <summary>
        /// Raised when an entry starts, stops, is submitted or removed.
        /// </summary>
        public event EventHandler ActiveEntriesUpdated;

        public TimeTrackerStore(TimeEntryStorage storage, TimeEntryLogRepository timeEntryLogRepository)
        {
            _storage = storage;
            _timeEntryLogRepository = timeEntryLogRepository;

            _timers = new CompositeDisposable(
                Observable.Interval(TimeSpan.FromSeconds(PingTimeout / 4)).Subscribe(l => Task.Run(CleanUpExpired)),
                Observable.Interval(TimeSpan.FromSeconds(AutoSaveTimeout)).Subscribe(l => Task.Run(AutoSave)));
        }

        /// <summary>
        /// All stored entries, billed ones too; a running entry is its running instance.
        /// </summary>
        public async Task<IList<TimeTrackerEntryModel>> GetTimeTracker()
        {
            var entries = await _storage.LoadAll().ConfigureAwait(false);
            return entries.Where(x => !_activeEntries.ContainsKey(x.TimeTrackerEntryId))
                .Concat(GetActiveEntries())
                .ToList();
        }

        public IList<TimeTrackerEntryModel> GetActiveEntries()
        {
            return _activeEntries.Values.ToList();
        }

        /// <summary>
        /// Starts the timer of the key's entry: today's unbilled entry of that item is resumed,
        /// otherwise a new entry is stored. A running entry only gains its time since the last ping.
        /// </summary>
        public async Task<TimeTrackerEntryModel> Activate(EntryKey key)
        {
            var entries = await FindEntriesByKey(key).ConfigureAwait(false);
            var running = entries.FirstOrDefault(x => _activeEntries.ContainsKey(x.TimeTrackerEntryId));
            if (running != null)
            {
                TimeTrackerLogger.Warn("time tracker entry {0} already activated.", key);
                CopyKey(key, running);
                Tick(running);
                return running;
            }

            var todayEntries = entries.Where(x => x.EntryDate.Date == DateTime.Today && !x.IsBilled).ToList();
            if (todayEntries.Count >= 2)
                TimeTrackerLogger.Info("{0} same entries for today. taking last.", todayEntries.Count);

            var entry = todayEntries.LastOrDefault() ?? new TimeTrackerEntryModel { EntryDate = DateTime.Now };
            CopyKey(key, entry);
            entry.LastPing = DateTime.Now;
            entry.StartWatch();

            if (entry.TimeTrackerEntryId == 0)
                await _storage.Insert(entry).ConfigureAwait(false);
            else
                await _storage.Update(entry).ConfigureAwait(false);

            if (_activeEntries.TryAdd(entry.TimeTrackerEntryId, entry))
            {
                await AddToLog(entry, TimeEntryLogStatus.Activated).ConfigureAwait(false);
                OnActiveEntriesUpdated();
            }

            return entry;
        }

        /// <summary>
        /// The key's item is still open: its running entry gains the time since the last ping. An
        /// item with no running entry is started.
        /// </summary>
        public async Task Ping(EntryKey key)
        {
            var entries = await FindEntriesByKey(key).ConfigureAwait(false);
            var entry = entries.FirstOrDefault(x => _activeEntries.ContainsKey(x.TimeTrackerEntryId));

            if (entry == null)
            {
                TimeTrackerLogger.Info("ping: entry {0} not found.", key);
                await Activate(key).ConfigureAwait(false);
                return;
            }

            CopyKey(key, entry);
            Tick(entry);
        }

        /// <summary>
        /// Stops the key's running entry and saves it with the time since the last ping.
        /// </summary>
        public async Task Deactivate(EntryKey key)
        {
            var entries = await FindEntriesByKey(key).ConfigureAwait(false);
            var entry = entries.FirstOrDefault(x => _activeEntries.ContainsKey(x.TimeTrackerEntryId));

            if (entry == null || !_activeEntries.TryRemove(entry.TimeTrackerEntryId, out entry))
            {
                TimeTrackerLogger.Info("{0} not found.", key);
                await AddToLog(new TimeEntryLogModel { Name = key.Subject, LogDate = DateTime.Now, Status = TimeEntryLogStatus.NotFound })
                    .ConfigureAwait(false);
                return;
            }

            CopyKey(key, entry);
            Tick(entry);
            await Stop(entry).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores a finished piece of work on the key's item: from start to end.
        /// </summary>
        public Task<TimeTrackerEntryModel> SubmitTimeEntry(EntryKey key, DateTime? start, DateTime? end, string company)
        {
            var from = start ?? DateTime.Now;
            var to = end ?? from;
            return SubmitTimeEntry(key, from, to > from ? to - from : TimeSpan.Zero, company);
        }

        /// <summary>
        /// Stores a finished piece of work on the key's item, done today.
        /// </summary>
        public Task<TimeTrackerEntryModel> SubmitTimeEntry(EntryKey key, TimeSpan duration, string company)
        {
            return SubmitTimeEntry(key, DateTime.Now, duration, company);
        }

        /// <summary>
        /// Stores whole working days (TimeTrackerSettings.WorkHoursPerDay hours each) done today.
        /// </summary>
        public Task<TimeTrackerEntryModel> SubmitTimeEntry(EntryKey key, int days, string company)
        {
            return SubmitTimeEntry(key, DateTime.Now, days, company);
        }

        /// <summary>
        /// Stores whole working days (TimeTrackerSettings.WorkHoursPerDay hours each) from start.
        /// </summary>
        public Task<TimeTrackerEntryModel> SubmitTimeEntry(EntryKey key, DateTime? start, int days, string company)
        {
            return SubmitTimeEntry(key, start, TimeSpan.FromHours(days * TimeTrackerSettings.Default.WorkHoursPerDay), company);
        }

        /// <summary>
        /// Stores a new entry of the given duration on the key's item, dated start (today when the
        /// item has no date).
        /// </summary>
        public async Task<TimeTrackerEntryModel> SubmitTimeEntry(EntryKey key, DateTime? start, TimeSpan duration, string company)
        {
            var entry = new TimeTrackerEntryModel
            {
                EntryDate = start ?? DateTime.Now,
                Duration = duration,
                Company = company,
            };
            CopyKey(key, entry);

            await _storage.Insert(entry).ConfigureAwait(false);
            await AddToLog(entry, TimeEntryLogStatus.Submitted).ConfigureAwait(false);
            OnActiveEntriesUpdated();

            return entry;
        }

        /// <summary>
        /// Deletes the entry; a running one is stopped first without being saved.
        /// </summary>
        public async Task RemoveEntry(TimeTrackerEntryModel entry)
        {
            var wasRunning = _activeEntries.TryRemove(entry.TimeTrackerEntryId, out _);
            entry.StopWatch();
            await _storage.Delete(entry).ConfigureAwait(false);

            if (wasRunning)
                OnActiveEntriesUpdated();
        }

        public Task UpdateEntry(TimeTrackerEntryModel entry)
        {
            return _storage.Update(entry);
        }

        public void Dispose()
        {
            _timers.Dispose();
        }

        private async Task AutoSave()
        {
            try
            {
                await _storage.UpdateAll(GetActiveEntries()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An exception while auto saving active time entries.");
            }
        }

        private async Task CleanUpExpired()
        {
            var expired = _activeEntries.Values
                .Where(x => DateTime.Now.Subtract(x.LastPing ?? DateTime.MinValue).TotalSeconds >= PingTimeout)
                .ToList();

            foreach (var entry in expired)
            {
                if (!_activeEntries.TryRemove(entry.TimeTrackerEntryId, out _))
                    continue;

                TimeTrackerLogger.Info("{0} is expired. Deactivating...", entry);
                try
                {
                    await Stop(entry).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "An exception while deactivating expired time entries.");
                }
            }
        }

        /// <summary>
        /// Saves a stopped entry, or deletes it when it is shorter than the settings keep; an entry
        /// under the minimum is stored with the minimum.
        /// </summary>
        private async Task Stop(TimeTrackerEntryModel entry)
        {
            entry.StopWatch();
            var settings = TimeTrackerSettings.Default;

            if (settings.IsDoNotStoreEntriesLessThanEnabled &&
                entry.Duration.TotalMinutes < settings.DoNotStoreEntriesLessThanMinutes)
            {
                await _storage.Delete(entry).ConfigureAwait(false);
            }
            else
            {
                if (settings.IsMinimumMinutesStoreForTimeEntries &&
                    entry.Duration.TotalMinutes < settings.MinimumMinutesStoreForTimeEntries)
                    entry.Duration = TimeSpan.FromMinutes(settings.MinimumMinutesStoreForTimeEntries);

                await _storage.Update(entry).ConfigureAwait(false);
            }

            await AddToLog(entry, TimeEntryLogStatus.Deactivated).ConfigureAwait(false);
            OnActiveEntriesUpdated();
        }

        /// <summary>
        /// Adds the time since the entry's last ping.
        /// </summary>
        private static void Tick(TimeTrackerEntryModel entry)
        {
            var now = DateTime.Now;
            if (entry.LastPing.HasValue && now > entry.LastPing.Value)
                entry.AddTime(now - entry.LastPing.Value);
            entry.LastPing = now;
        }

        private static void CopyKey(EntryKey key, TimeTrackerEntryModel entry)
        {
            entry.EntryType = key.EntryType;
            entry.Subject = key.Subject;
            entry.Email = key.Email;
            entry.FromEmail = key.FromEmail;
            entry.ToEmail = key.ToEmail;
            entry.LinkedId = key.LinkedId;
            // The linked task (the time sheet's Linked Activity) until the user picks another.
            if (string.IsNullOrEmpty(entry.ActivityId))
                entry.ActivityId = key.LinkedId;
            entry.InspectorId = key.InspectorId;
            // An item saved while open gets its EntryID then; an empty one does not clear it.
            if (!string.IsNullOrWhiteSpace(key.EntryID))
                entry.EntryID = key.EntryID;
        }

        /// <summary>
        /// Running entries of the item first, then the stored ones; an item not yet saved (no
        /// EntryID) is found by the inspector it is open in.
        /// </summary>
        private async Task<IList<TimeTrackerEntryModel>> FindEntriesByKey(EntryKey key)
        {
            if (string.IsNullOrWhiteSpace(key.EntryID))
                return FindNotSavedItemsByKey(key);

            IList<TimeTrackerEntryModel> entries = _activeEntries.Values.Where(x => x.EntryID == key.EntryID).ToList();

            if (entries.Count >= 2)
                TimeTrackerLogger.Warn("Found multiple ({0}) time tracker entries for key {1}", entries.Count, key);

            if (!entries.Any())
                entries = await _storage.FindByEntryID(key.EntryID).ConfigureAwait(false);

            if (!entries.Any())
                entries = FindNotSavedItemsByKey(key);

            return entries;
        }

        private IList<TimeTrackerEntryModel> FindNotSavedItemsByKey(EntryKey key)
        {
            if (key.InspectorId == Guid.Empty)
                return new List<TimeTrackerEntryModel>();

            return _activeEntries.Values
                .Where(x => x.InspectorId == key.InspectorId && string.IsNullOrWhiteSpace(x.EntryID))
                .ToList();
        }

        private Task AddToLog(TimeTrackerEntryModel entry, TimeEntryLogStatus status)
        {
            TimeTrackerLogger.Info("{0} {1}.", entry, status);

            return AddToLog(new TimeEntryLogModel
            {
                Name = entry.Subject,
                LogDate = DateTime.Now,
                TimeTrackerEntryId = entry.TimeTrackerEntryId,
                SpentMinutes = entry.Duration.TotalMinutes,
                Status = status,
            });
        }

        private Task AddToLog(TimeEntryLogModel log)
        {
            return _timeEntryLogRepository.Insert(log);
        }

        private void OnActiveEntriesUpdated()
        {
            ActiveEntriesUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
