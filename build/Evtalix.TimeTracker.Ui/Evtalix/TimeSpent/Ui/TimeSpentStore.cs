/*
 * Tracks which time entries are being timed, keeping them in memory by stored id while saving them
 * through the entry storage and logging activations and deactivations to a log repository. Callers
 * activate, ping and deactivate entries by key. Each lookup checks active entries by EntryID
 * first, then storage, then active entries matched by weak reference. A timer calls Ping on every
 * active entry and then starts a cleanup that deactivates entries whose last ping is PingTimeout
 * seconds old or more. A second timer saves all active entries every three minutes.
 */
namespace Evtalix.TimeSpent.Ui
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reactive;
  using System.Reactive.Linq;
  using System.Reactive.Subjects;
  using System.Runtime.InteropServices;
  using System.Threading.Tasks;
  using Caliburn.Micro;
  using NLog;
  using Repository;
  using TimeSpent.Ui;
  using TimeSpent.Ui.Model;
  using TimeSpent.Ui.Properties;

  public class TimeSpentStore
  {
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private static readonly Logger TimeSpentLogger = LogManager.GetLogger("TimeSpentEvents");

    /// <summary>
    /// The number of seconds between timer ticks, and also the ping age at which cleanup
    /// deactivates an entry.
    /// </summary>
    public const int PingTimeout = 20;

    private readonly TimeEntryStorage _storage;

    private readonly TimeEntryLogRepository _timeEntryLogRepository;

    /// <summary>
    /// Entries being timed, keyed by TimeSpentEntryId; an entry is added only after it has been
    /// inserted or updated in storage.
    /// </summary>
    private readonly ConcurrentDictionary<int, TimeSpentEntryModel> _activeEntries =
      new ConcurrentDictionary<int, TimeSpentEntryModel>();

    /// <summary>
    /// Emits a signal with no payload after an entry is added to or removed from the active set.
    /// </summary>
    public readonly Subject<Unit> ActiveEntriesUpdated = new Subject<Unit>();

    public TimeSpentStore(TimeEntryStorage storage, TimeEntryLogRepository timeEntryLogRepository)
    {
      _storage = storage;
      _timeEntryLogRepository = timeEntryLogRepository;

      // The first tick comes after one second, then one every PingTimeout seconds; cleanup runs on
      // the thread pool, so the tick does not wait for it.
      Observable.Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(PingTimeout))
        .Subscribe(
          l =>
          {
            _activeEntries.Values.Apply(x => x.Ping());
            Task.Run(() => CleanUpExpired());
          }, e => { _logger.Error("An exception while pinging active entries time entries.", e); });


      // Wait blocks the callback until storage finishes, and the try keeps a failed save from
      // propagating out of the timer callback.
      Observable.Timer(TimeSpan.FromSeconds(180),
        TimeSpan.FromSeconds(180))
        .Subscribe(
          l =>
          {
            try
            {
              _storage.UpdateAll(GetActiveEntries()).Wait();
            }
            catch (Exception ex)
            {
              _logger.Error("An exception while auto saving active time entries.", ex);
            }
          },
          e => { _logger.Error("An exception while auto saving active time entries.", e); });
    }

    public async Task<IList<TimeSpentEntryModel>> GetTimeSpent()
    {
      var entries = await _storage.LoadAllNotBilled();

      // Stored entries flagged active are dropped in favour of their in-memory instances, so each
      // running entry appears once with its live state.
      return entries.Where(x => !x.IsActive).Concat(GetActiveEntries()).ToList();
    }

    public IList<TimeSpentEntryModel> GetActiveEntries()
    {
      return _activeEntries.Values.ToList();
    }

    public Task MarkAsBilled(IEnumerable<TimeSpentEntryModel> entries)
    {
      var updatables = entries.ToList();
      TimeSpentLogger.Info("Billing {0} time entries...", updatables.Count);

      updatables.Apply(x => x.IsBilled = true);

      return
        _storage.UpdateAll(updatables);
    }

    public async Task Ping(EntryKey key)
    {
      var entries = await FindEntriesByKey(key);

      var entry = entries.FirstOrDefault();

      // An entry found only in storage is not active; TryGetValue swaps in the active instance,
      // and either miss leads to activation instead.
      if (entry == null || !_activeEntries.TryGetValue(entry.TimeSpentEntryId, out entry))
      {
        TimeSpentLogger.Info("ping: entry {0} not found.", key);

        await Activate(key);

        return;
      }

      entry.EntryID = key.EntryID;
      entry.Email = key.Email;
      entry.Subject = key.Subject;
      entry.Ping();
    }

    private async Task CleanUpExpired()
    {
      TimeSpentLogger.Info("Cleaning expired entries...");

      // With PingTimeout 20, an entry last pinged 25 seconds ago is collected; ToList snapshots
      // the entries before deactivation removes them from the dictionary.
      var expired =
        _activeEntries.Values.Where(x => DateTime.Now.Subtract(x.LastPing).TotalSeconds >= PingTimeout).ToList();

      foreach (var entry in expired)
      {
        await AddToLogEntry("{0} is expired. Deactivating...", entry);

        await Deactivate(entry);
      }
    }

    public async Task<TimeSpentEntryModel> Activate(EntryKey key)
    {
      var entries = await FindEntriesByKey(key);
      // Only today's unbilled entries are reused, so work on a later day, or after billing, starts
      // a new record.
      var todayEntries = entries.Where(x => x.EntryDate.Date == DateTime.Today && !x.IsBilled).ToList();

      TimeSpentEntryModel entry;
      if (todayEntries.Count >= 2)
      {
        TimeSpentLogger.Info("{0} same entries for today. taking last.", todayEntries.Count);
        entry = todayEntries.Last();
      }
      else if (todayEntries.Count == 1)
        entry = todayEntries.Single();
      else
        entry = new TimeSpentEntryModel();

      entry.WeakRef = key.WeakRef;
      entry.EntryID = key.EntryID;
      entry.Email = key.Email;
      entry.Subject = key.Subject;
      entry.EntryType = key.EntryType;
      entry.EntryDate = DateTime.Now;
      entry.StartTimer();

      // An id of zero marks an entry that has not been stored yet.
      if (entry.TimeSpentEntryId == 0)
        await _storage.Insert(entry);
      else
        await _storage.Update(entry);

      // TryAdd fails when the id is already active; the entry was still restarted and saved above,
      // but no log record or update signal is produced.
      if (_activeEntries.TryAdd(entry.TimeSpentEntryId, entry))
      {
        await AddToLogEntry("{0} activated.", entry);
        ActiveEntriesUpdated.OnNext(Unit.Default);
      }
      else
      {
        TimeSpentLogger.Warn("time spent entry {0} already activated.", key);
      }

      return entry;
    }

    private async Task<IList<TimeSpentEntryModel>> FindEntriesByKey(EntryKey key)
    {
      // An entry without EntryID can only be matched by weak reference among the active entries.
      if (string.IsNullOrWhiteSpace(key.EntryID))
        return FindNotSavedItemsByKey(key);

      IList<TimeSpentEntryModel> entries = _activeEntries.Values.Where(x => x.EntryID == key.EntryID).ToList();

      if (entries.Count >= 2)
        TimeSpentLogger.Warn("Found multiple ({0}) time spent entries for key {1}", entries.Count, key);

      // Storage is consulted only when no active entry has this EntryID, so active instances take
      // precedence.
      if (!entries.Any())
        entries = await _storage.FindByEntryID(key.EntryID);

      if (!entries.Any())
        entries = FindNotSavedItemsByKey(key);

      return entries;
    }

    private IList<TimeSpentEntryModel> FindNotSavedItemsByKey(EntryKey key)
    {
      bool func(TimeSpentEntryModel e)
      {
        try
        {
          // Tries direct equality first; otherwise both references are asked for their inspector
          // through late binding, and the inspectors are compared.
          if (e.WeakRef.Equals(key.WeakRef))
            return true;

          dynamic inspector = null;
          try
          {
            inspector = ((dynamic)e.WeakRef).GetInspector();
          }
          catch (COMException ex)
          {
            // A COMException mentioning a moved or deleted item, or carrying this error code,
            // counts as no inspector; any other is rethrown, caught below and treated as no match.
            if (ex.Message.IndexOf("moved or deleted", StringComparison.InvariantCultureIgnoreCase) == -1 &&
                ex.ErrorCode != 0x8004010A)
              throw;
          }

          if (inspector == null)
            return false;

          return inspector.Equals(((dynamic)key.WeakRef).GetInspector());
        }
        catch (Exception ex)
        {
          _logger.Trace("An exception when comparing not saved items.", ex);
          return false;
        }
      }

      return _activeEntries.Values.Where(func).ToList();
    }

    public async Task Deactivate(EntryKey key)
    {
      var entries = await FindEntriesByKey(key);

      var entry = entries.FirstOrDefault();

      // TryRemove both confirms the entry is active and takes out the active instance, which is
      // then stopped and saved.
      if (entry == null || !_activeEntries.TryRemove(entry.TimeSpentEntryId, out entry))
      {
        TimeSpentLogger.Info("{0} not found.", key);
        return;
      }

      entry.EntryID = key.EntryID;
      entry.Email = key.Email;
      entry.Subject = key.Subject;
      entry.Ping();
      entry.StopTimer();

      // With a limit of 5 minutes enabled, a 3-minute entry is deleted from storage instead of
      // updated.
      if (TimeSpentSettings.Default.IsDoNotStoreEntriesLessThanEnabled &&
          entry.SpentMinutes < TimeSpentSettings.Default.DoNotStoreEntriesLessThanMinutes)
        await _storage.Delete(entry);
      else
        await _storage.Update(entry);

      await AddToLogEntry("{0} deactivated.", entry);
      ActiveEntriesUpdated.OnNext(Unit.Default);
    }

    public async Task RemoveEntry(TimeSpentEntryModel key)
    {
      // The model serves as its own key; Deactivate stops and saves or deletes it before the
      // delete that always follows.
      await Deactivate(key);
      await _storage.Delete(key);
    }

    public Task UpdateEntry(TimeSpentEntryModel entry)
    {
      return _storage.Update(entry);
    }

    protected Task AddToLogEntry(string message, TimeSpentEntryModel entry)
    {
      // The entry is the format argument, so its string form fills {0} in both the log line and
      // the stored message.
      TimeSpentLogger.Log(LogLevel.Info, message, entry);

      message = string.Format(message, entry);

      return
        _timeEntryLogRepository.Insert(
          new TimeEntryLogModel
          {
            Name = entry.Subject,
            LogDate = DateTime.Now,
            TimeSpentEntryId = entry.TimeSpentEntryId,
            Message = message,
            SpentMinutes = entry.SpentMinutes
          });
    }
  }
}
