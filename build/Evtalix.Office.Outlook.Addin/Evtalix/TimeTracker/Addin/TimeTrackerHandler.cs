/*
 * Feeds Outlook item activity into a TimeTrackerStore so time on mails, tasks and appointments can
 * be tracked. Start hooks new inspectors, wraps those already open, and starts a 40-second timer
 * that pings the key of each wrapped inspector's item and, on Outlook 2013 or later, follows the
 * active inline reply. Opening an inspector activates its item's key and closing it deactivates
 * the key, with every store call sent to a background task. Keys come from the injected
 * IEntryKeyProviders first, with built-in fallbacks for mail, task and appointment items.
 * OpenEntry goes the other way, showing the item behind a key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Evtalix.Resrces;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Autofac;
using Caliburn.Micro;
using NLog;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using TaskItem = Microsoft.Office.Interop.Outlook.TaskItem;
using AppointmentItem = Microsoft.Office.Interop.Outlook.AppointmentItem;
using Timer = System.Timers.Timer;

namespace Evtalix.TimeTracker.Addin
{
    public partial class TimeTrackerHandler : IStartable, IEntryService, IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The providers are copied into a list so every lookup asks them in the same order; the
        /// Outlook version is checked once here rather than on every tick.
        /// </summary>
        public TimeTrackerHandler(OlApplicationWrapper application, TimeTrackerStore timeStore, IProductInfo productInfo, IEnumerable<IEntryKeyProvider> entryKeyProviders, IEventAggregator eventAggregator)
        {
            _application = application;
            _timeStore = timeStore;
            _productInfo = productInfo;
            _eventAggregator = eventAggregator;
            _entryKeyProviders = entryKeyProviders.ToList();
            _wrappedInspectors = new ConcurrentDictionary<Guid, InspectorWrapper>();
            _isOutlook2013OrGreater = _application.IsOutlook2013OrGreater();
        }

        public void Start()
        {
            _application.NewInspector += Inspectors_NewInspector;

            // Inspectors open before Start are wrapped in a background task that is not awaited,
            // so startup does not wait for them.
            Task.Run(() => _logger.DoAndHandleAsNonCriticalException(() => _application.GetInspectors().ForEach(x => WrapInspector(x))));

            // A second call to Start throws here, so only one timer is created.
            if (_timer != null)
                throw new InvalidOperationException();

            // Ticks every 40,000 ms, so an open item is pinged about every 40 seconds;
            // System.Timers.Timer raises Elapsed on a thread-pool thread.
            _timer = new Timer(40000);
            _timer.Elapsed += OnElapsedTick;
            _timer.Start();
        }

        private readonly TimeTrackerStore _timeStore;
        private readonly IProductInfo _productInfo;
        private readonly IEventAggregator _eventAggregator;
        private readonly IList<IEntryKeyProvider> _entryKeyProviders;
        /// <summary>
        /// Key of the inline reply currently tracked; each tick compares its EntryID with the
        /// active reply to detect a switch.
        /// </summary>
        private EntryKey _activeInlineItem;
        private Timer _timer;
        private readonly bool _isOutlook2013OrGreater;

        private void OnElapsedTick(object sender, ElapsedEventArgs e)
        {
            // With tracking off, a tick does nothing, not even inline-reply bookkeeping.
            if (!IsEnabled)
                return;

            // Elapsed can fire again while a slow tick is still running; this flag makes the later
            // tick return at once instead of pinging twice.
            if (_isRunningElapsed)
                return;

            try
            {
                _isRunningElapsed = true;
                if (_isOutlook2013OrGreater)
                {
                    // The inline check has its own try block so a failure there still lets the
                    // inspector pings below run.
                    try
                    {
                        var activeInlineItem = _application.TryGetActiveInlineResponse();

                        if (activeInlineItem != null)
                            OnActivatedInlineResponse(activeInlineItem);
                        else
                            OnDeactivatedInlineResponse();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "An error occurred while enumerating wrapped active inline mail item.");
                    }
                }

                try
                {
                    // Only wrappers that still hold an Inspector are read, and items for which no
                    // key can be built come back null and are skipped.
                    foreach (var key in _wrappedInspectors
                                      .Where(i => i.Value.Inspector != null)
                                      .Select(kv => GetKeyFromItem(kv.Key, kv.Value.Inspector.CurrentItem))
                                      .Where(x => x != null))
                    {
                        PingItem(key);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "An error occurred while enumerating wrapped active items.");
                }
            }
            finally
            {
                _isRunningElapsed = false;
            }
        }

        /// <summary>
        /// Example: the tracked key has EntryID A and the reply now shows B, so A is deactivated, B
        /// activated and then pinged; if the EntryID is unchanged only the ping happens. The first
        /// reply seen is activated with no deactivation.
        /// </summary>
        private void OnActivatedInlineResponse(MailItem item)
        {
            var inlineKey = GetKeyFromMailItem(item);

            if (_activeInlineItem == null)
            {
                _logger.Info("Added inline mail item '{0}'", item.Subject);

                NewItemAdded(inlineKey);
            }
            else if (inlineKey.EntryID != _activeInlineItem.EntryID)
            {
                ItemRemoved(_activeInlineItem);
                NewItemAdded(inlineKey);
            }

            _activeInlineItem = inlineKey;

            PingItem(_activeInlineItem);

            if (item == null && _activeInlineItem != null)
            {
                ItemRemoved(_activeInlineItem);
                _activeInlineItem = null;
            }
        }

        /// <summary>
        /// Deactivates the tracked reply once and clears it, so later ticks with no active reply do
        /// nothing here.
        /// </summary>
        private void OnDeactivatedInlineResponse()
        {
            if (_activeInlineItem != null)
            {
                ItemRemoved(_activeInlineItem);
                _activeInlineItem = null;
            }
        }

        /// <summary>
        /// Tracking counts as enabled when the user setting is on, or when the licensed product is
        /// LicenseProduct.CogsBusiness whatever the setting says.
        /// </summary>
        private bool IsEnabled
        {
            get { return SettingsManager.Current.TimeTrackingSettings.IsEnabled || _productInfo.Product == LicenseProduct.CogsBusiness; }
        }

        /// <summary>
        /// Hooks both close events, then stores the wrapper under its Id, replacing any earlier
        /// entry with that Id.
        /// </summary>
        private IInspectorWrapper WrapInspector(InspectorWrapper wrapper)
        {
            wrapper.Closed += (id) =>
            {
                if (!IsEnabled)
                    return;

                _logger.Debug($"Inspector {wrapper.Id} closed.");

                InspectorWrapper inspectorWrapper;
                // Once the wrapper is removed, the timer stops pinging its item.
                _wrappedInspectors.TryRemove(id, out inspectorWrapper);
            };
            wrapper.Close += i =>
            {
                if (!IsEnabled)
                    return;

                _logger.Debug($"Inspector {wrapper.Id} closing...");
                // The key is built here on the event's thread, and only the store call moves to a
                // background task.
                var currentItem = wrapper.Inspector.CurrentItem;

                var keyFromItem = GetKeyFromItem(wrapper.Id, currentItem);
                if (keyFromItem != null)
                {
                    Task.Run(() => ItemRemoved(keyFromItem));
                }
            };

            _wrappedInspectors[wrapper.Id] = wrapper;

            return wrapper;
        }

        private void Inspectors_NewInspector(object sender, InspectorWrapper inspectorWrapper)
        {
            if (!IsEnabled)
                return;

            try
            {
                var inspector = WrapInspector(inspectorWrapper);
                // The current item is read on the event's thread; only key building and activation
                // run in the background task.
                var currentItem = inspector.Inspector.CurrentItem;

                _logger.Debug($"Activating new inspector {inspector.Id}.");

                Task.Run(() =>
                {
                    var key = GetKeyFromItem(inspector.Id, currentItem);
                    if (key != null)
                    {
                        NewItemAdded(key);
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while activating item");
            }
        }

        /// <summary>
        /// Activate, Deactivate and Ping are each queued with Task.Run and not awaited, so callers
        /// never block on the store and the order in which calls reach it is not guaranteed.
        /// </summary>
        private void NewItemAdded(EntryKey key)
        {
            _logger.Debug("Item key " + key?.Id + " activated.");

            Task.Run(() => _timeStore.Activate(key));
        }

        private void ItemRemoved(EntryKey key)
        {
            _logger.Debug("Item key " + key?.Id + " deactivated.");
            Task.Run(() => _timeStore.Deactivate(key));
        }

        private void PingItem(EntryKey key)
        {
            Task.Run(() => _timeStore.Ping(key));
        }

        /// <summary>
        /// A key with a blank EntryID can only be opened through the inspector recorded in
        /// InspectorId. If that inspector is gone, an ItemNotFoundException marked as a user
        /// exception is thrown. Other keys are opened by EntryID.
        /// </summary>
        public void OpenEntry(EntryKey key)
        {
            if (string.IsNullOrWhiteSpace(key.EntryID))
            {
                InspectorWrapper inspectorWrapper;
                if (!_wrappedInspectors.TryGetValue(key.InspectorId, out inspectorWrapper) || inspectorWrapper.Inspector == null)
                {
                    throw new ItemNotFoundException(TsResx.TimeSheet_OpenEntry_ItemNotFound_Message) { IsUserException = true };
                }

                inspectorWrapper.Inspector.Display();
            }
            else
                _application.DisplayItemByID(key.EntryID);
        }

        private EntryKey GetKeyFromMailItem(MailItem mailItem)
        {
            // Starts as false, so if reading ReceivedByName fails with a COM error, the key uses
            // the recipient address.
            var receivedOrSent = false;
            try
            {
                receivedOrSent = !string.IsNullOrEmpty(mailItem.ReceivedByName);
            }
            catch (COMException comException)
            {
                _logger.Warn(comException, "mailItem.ReceivedByName error");
            }

            var key = new EntryKey
            {
                EntryType = EntryType.MailItem,
                EntryID = mailItem.EntryID,
                Subject = mailItem.Subject,
            };

            // If reading the sender throws, ToEmail and Email stay unset, but the key is still
            // returned with its type, EntryID and subject.
            try
            {
                // The using block releases the Sender COM object once its address has been read.
                using (var addressEntryWrapper = mailItem.Sender.WithComCleanup())
                    key.FromEmail = addressEntryWrapper.Resource.GetAddressEntryEmail();

                key.ToEmail = mailItem.GetMailRecipients()?.FirstOrDefault();
                // Example: a mail with a non-empty ReceivedByName takes the sender address as
                // Email; a mail with an empty ReceivedByName takes the first recipient.
                key.Email = receivedOrSent ? key.FromEmail : key.ToEmail;
            }
            catch (COMException comException)
            {
                _logger.Warn(comException, $"An error while get sender, mail recipients");
            }
            return key;
        }

        /// <summary>
        /// Returns null for a null item, or when neither a provider nor a built-in case can build a
        /// key.
        /// </summary>
        private EntryKey GetKeyFromItem(Guid inspectorId, object inspectorItem)
        {
            if (inspectorItem == null)
                return null;

            EntryKey key = null;
            dynamic item = inspectorItem;

            // An EntryKey passed in place of an Outlook item is rejected with an exception.
            if (item is EntryKey)
                throw new InvalidOperationException("Something wrong, item can't be EntryKey");

            // Providers are asked in list order and the first non-null key wins; the built-in
            // cases below run only when every provider returns null.
            key = _entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null);

            if (key == null)
            {
                var mailItem = item as MailItem;
                if (mailItem != null)
                {
                    key = GetKeyFromMailItem(mailItem);
                }

                // Task keys take Companies as their Email and appointment keys take Organizer; an
                // item of none of the three types leaves key null.
                var taskItem = item as TaskItem;
                if (taskItem != null)
                {
                    key = new EntryKey
                    {
                        EntryType = EntryType.TaskItem,
                        EntryID = taskItem.EntryID,
                        Subject = taskItem.Subject,
                        Email = taskItem.Companies
                    };
                }

                var appointment = item as AppointmentItem;

                if (appointment != null)
                {
                    key = new EntryKey
                    {
                        EntryType = EntryType.Appointment,
                        EntryID = appointment.EntryID,
                        Subject = appointment.Subject,
                        Email = appointment.Organizer
                    };
                }
            }

            if (key != null)
            {
                // Every key, whether a provider built it or not, gets the inspector's Id, so
                // OpenEntry can find the inspector when EntryID is blank.
                key.InspectorId = inspectorId;
            }

            return key;
        }

        #region IDisposable

        /// <summary>
        /// Only the timer is disposed here.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
                _timer.Dispose();
        }

        #endregion

        /// <summary>
        /// OnElapsedTick sets this around its work, and its finally block clears it even when a
        /// tick throws.
        /// </summary>
        private bool _isRunningElapsed;
    }

    /// <summary>
    /// Thrown by OpenEntry when the inspector recorded in a key can no longer be found.
    /// </summary>
    public class ItemNotFoundException : EvtalixException
    {
        public ItemNotFoundException(string message)
            : base(message)
        {
        }
    }
}
