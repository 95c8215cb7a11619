/*
 * Tracks which Outlook items the user has open and reports them to a TimeTrackerStore as
 * activated, deactivated or still in use. Start subscribes to new inspectors, wraps the inspectors
 * already open, and starts a 40-second timer. Each tick pings the item of every wrapped inspector
 * and, on Outlook 2013 or later, the inline reply in the reading pane. Items are turned into
 * EntryKey values first by the injected IEntryKeyProvider list and then by built-in mail, task and
 * appointment handling. OpenEntry lets the store bring an entry back on screen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Resrces;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using NLog;
using Binding = System.Windows.Data.Binding;
using Timer = System.Timers.Timer;

namespace Evtalix.TimeTracker.Addin
{
    public partial class TimeTrackerHandler : IStartable, IEntryService, IDisposable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly TimeTrackerStore _timeStore;
        private readonly IProductInfo _productInfo;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Copied to a list once, so every lookup walks the same providers in the order they were
        /// injected.
        /// </summary>
        private readonly IList<Evtalix.TimeTracker.Ui.IEntryKeyProvider> _entryKeyProviders;

        /// <summary>
        /// Key of the inline reply seen on the last tick, or null when none was showing; it is
        /// compared by EntryID to notice a switch to another reply.
        /// </summary>
        private EntryKey _activeInlineItem;
        private Timer _timer;
        private readonly bool _isOutlook2013OrGreater;
        /// <summary>
        /// Set for the duration of a tick, so a tick that fires while an earlier one is still
        /// running returns at once.
        /// </summary>
        private bool _isRunningElapsed;

        public TimeTrackerHandler(OlApplicationWrapper application,
            TimeTrackerStore timeStore,
            IProductInfo productInfo,
            IEnumerable<IEntryKeyProvider> entryKeyProviders,
            IEventAggregator eventAggregator)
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

            // Inspectors that were already open before Start are wrapped so they get close
            // handling and pings, but no Activate is sent for them here.
            _logger.DoAndHandleAsNonCriticalException(() =>
                _application.GetInspectors().ForEach(x => WrapInspector(x)));

            if (_timer != null)
            {
                throw new InvalidOperationException();
            }
            // Without a SynchronizingObject, Elapsed is raised on thread-pool threads every 40000
            // ms (40 seconds), not on Outlook's UI thread.
            _timer = new Timer(40000);
            _timer.Elapsed += OnElapsedTick;
            _timer.Start();
        }

        private void OnElapsedTick(object sender, ElapsedEventArgs e)
        {
            // IsEnabled is read again on every tick, so turning the setting on takes effect at the
            // next tick.
            if (!IsEnabled) { return;}

            if (_isRunningElapsed){return;}

            try
            {
                _isRunningElapsed = true;

                if (_isOutlook2013OrGreater)
                {
                    try
                    {
                        // The inline reply is followed by polling. A non-null result activates the
                        // reply or switches to it, and null deactivates whatever reply was active.
                        var inlineItem = _application.TryGetActiveInlineResponse();

                        if (inlineItem != null)
                        {
                            OnActivatedInlineResponse(inlineItem);
                        }
                        else
                        {
                            OnDeactivatedInlineResponse();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "An error occurred while enumerating wrapped active inline mail item.");
                    }
                }

                try
                {
                    // Wrappers whose Inspector is null are skipped. Items that no provider or
                    // built-in case recognizes give a null key and are dropped, so only recognized
                    // items are pinged.
                    var activeItems = _wrappedInspectors
                        .Where(i => i.Value.Inspector != null)
                        .Select(kv => GetKeyFromItem(kv.Key, kv.Value.Inspector.CurrentItem))
                        .Where(x => x != null);

                    foreach (var key in activeItems)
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

        private void OnActivatedInlineResponse(Microsoft.Office.Interop.Outlook.MailItem item)
        {
            var activatedInlineKey = GetKeyFromMailItem(item);

            if (_activeInlineItem == null)
            {
                _logger.Info("Added inline mail item '{0}'", item.Subject);
                NewItemAdded(activatedInlineKey);
            }
            else
            {
                // Keys are matched by EntryID only. The same reply seen again just gets a ping,
                // while a different EntryID deactivates the old key before activating the new one.
                // Two keys whose EntryID is null count as the same item.
                if (activatedInlineKey.EntryID != _activeInlineItem.EntryID)
                {
                    ItemRemoved(_activeInlineItem);
                    NewItemAdded(activatedInlineKey);
                }
            }

            // Replaced even when the EntryID matched, so the stored key carries the latest subject
            // and e-mail values.
            _activeInlineItem = activatedInlineKey;

            PingItem(_activeInlineItem);

            if ((item == null) && (_activeInlineItem != null))
            {
                ItemRemoved(_activeInlineItem);
                _activeInlineItem = null;
            }
        }

        private void OnDeactivatedInlineResponse()
        {
            if (_activeInlineItem != null)
            {
                ItemRemoved(_activeInlineItem);
                _activeInlineItem = null;
            }
        }

        /// <summary>
        /// True when time tracking is switched on in settings, or when the licensed product is the
        /// time-tracking product whatever the setting says.
        /// </summary>
        private bool IsEnabled => SettingsManager.Current.TimeTrackingSettings.IsEnabled || _productInfo.Product == LicenseProduct.OLTimeTracking;

        private IInspectorWrapper WrapInspector(InspectorWrapper wrapper)
        {
            // Closed removes the wrapper from the dictionary and disposes it; because of
            // TryRemove, a second Closed for the same id does nothing.
            wrapper.Closed += id =>
            {
                if (!IsEnabled) { return; }

                _logger.Debug($"Inspector {wrapper.Id} closed.");
                if (_wrappedInspectors.TryRemove(id, out var w))
                {
                    w.Dispose();
                }
            };

            // The item is deactivated on Close. Its key is rebuilt from the inspector's current
            // item, and nothing is sent if no key can be made.
            wrapper.Close += i =>
            {
                if (!IsEnabled) { return; }

                _logger.Debug($"Inspector {wrapper.Id} closing...");

                var item = wrapper.Inspector.CurrentItem;
                var itemKey = GetKeyFromItem(wrapper.Id, item);

                if (Equals(itemKey, null))
                {
                    return;
                }
                ItemRemoved(itemKey);
            };

            _wrappedInspectors[wrapper.Id] = wrapper;

            return wrapper;
        }

        private void Inspectors_NewInspector(object sender, InspectorWrapper inspectorWrapper)
        {
            // Inspectors that open while tracking is off are never wrapped, so later they are
            // neither pinged nor handled on close by this class.
            if (!IsEnabled) { return; }

            try
            {
                var wrapper = WrapInspector(inspectorWrapper);
                var item = wrapper.Inspector.CurrentItem;

                _logger.Debug($"Activating new inspector {wrapper.Id}.");

                var itemKey = GetKeyFromItem(wrapper.Id, item);
                if (Equals(itemKey, null)) { return; }

                NewItemAdded(itemKey);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while activating item");
            }
        }

        private void NewItemAdded(EntryKey key)
        {
            _logger.Debug($"Item key {key?.Id} activated.");
            // Each store call runs as its own task, so the calling thread is not held. Activate,
            // Ping and Deactivate calls for one key have no ordering between them.
            Task.Run(() => _timeStore.Activate(key));
        }

        private void ItemRemoved(EntryKey key)
        {
            _logger.Debug($"Item key {key?.Id} deactivated.");
            Task.Run(() => _timeStore.Deactivate(key));
        }

        private void PingItem(EntryKey key)
        {
            Task.Run(() => _timeStore.Ping(key));
        }

        public void OpenEntry(EntryKey key)
        {
            // Without an EntryID, the item can only be reached through the inspector that produced
            // the key. If that inspector is gone, the user gets an ItemNotFoundException carrying
            // the resource message.
            if (string.IsNullOrWhiteSpace(key.EntryID))
            {
                if (!_wrappedInspectors.TryGetValue(key.InspectorId, out var i) || i.Inspector == null)
                {
                    throw new ItemNotFoundException(TsResx.TimeSheet_OpenEntry_ItemNotFound_Message)
                    {
                        IsUserException = true
                    };
                }

                i.Inspector.Display();
                return;
            }

            // Items that have an EntryID are opened by ID, which does not depend on any wrapped
            // inspector.
            _application.DisplayItemByID(key.EntryID);
        }

        private EntryKey GetKeyFromMailItem(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            // A non-empty ReceivedByName makes isInternal true, and then Email takes the sender's
            // address; otherwise Email takes the first recipient. A COMException here leaves
            // isInternal false, so Email falls back to the recipient.
            var isInternal = false;
            try
            {
                isInternal = !string.IsNullOrEmpty(mailItem.ReceivedByName);
            }
            catch (COMException ex)
            {
                _logger.Warn(ex, "mailItem.ReceivedByName error");
            }

            var key = new EntryKey
            {
                EntryType = EntryType.Mail,

                EntryID = mailItem.EntryID,

                Subject = mailItem.Subject
            };

            // If the sender or recipient lookup throws a COMException, the key is still returned
            // with EntryID and Subject. ToEmail is set before Email, so a failure while reading
            // recipients leaves FromEmail filled and Email unset.
            try
            {
                using (var sender = mailItem.Sender.WithComCleanup())
                {
                    key.FromEmail = sender.Resource.GetAddressEntryEmail();
                }

                key.ToEmail = mailItem.GetMailRecipients()?.FirstOrDefault();

                key.Email = isInternal ? key.FromEmail : key.ToEmail;
            }
            catch (COMException ex)
            {
                _logger.Warn(ex, "An error while get sender, mail recipients");
            }

            return key;
        }

        private EntryKey GetKeyFromItem(Guid inspectorId, object inspectorItem)
        {
            EntryKey itemKey = null;

            if (inspectorItem != null)
            {
                var item = inspectorItem;
                // An EntryKey passed in place of an Outlook item is treated as a programming error
                // and throws instead of yielding a key.
                if (item is EntryKey) throw new InvalidOperationException("Something wrong, item can't be EntryKey");

                // The first provider that returns a non-null key wins. The mail, task and
                // appointment cases below run only when every provider returned null.
                itemKey = _entryKeyProviders.Select(x => x.GetKeyFromItem(item)).FirstOrDefault(x => x != null);

                if (itemKey == null)
                {

                    var mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                    if (mailItem != null)
                    {
                        itemKey = GetKeyFromMailItem(mailItem);
                    }

                    var t = item as Microsoft.Office.Interop.Outlook.TaskItem;
                    if (t != null)
                    {
                        itemKey = new EntryKey
                        {
                            EntryType = EntryType.Task,

                            EntryID = t.EntryID,

                            Subject = t.Subject,

                            Email = t.Companies
                        };
                    }

                    var calendarItem = item as Microsoft.Office.Interop.Outlook.AppointmentItem;
                    if (calendarItem != null)
                    {
                        itemKey = new EntryKey
                        {
                            EntryType = EntryType.CalendarAppointment,

                            EntryID = calendarItem.EntryID,

                            Subject = calendarItem.Subject,

                            Email = calendarItem.Organizer
                        };
                    }
                }

            }

            // The inspector id is stamped on every key, provider keys included, so OpenEntry can
            // fall back to that inspector when EntryID is empty.
            if (itemKey != null)
            {
                itemKey.InspectorId = inspectorId;
            }

            return itemKey;
        }


        public void Dispose()
        {
            _timer?.Dispose();
            // Disposes the timer and every wrapper still held in the dictionary.
            _wrappedInspectors.Values.Apply(i => i.Dispose());
        }
    }

    public class ItemNotFoundException : EvtalixException
    {
        public ItemNotFoundException(string message) 
            : base(message)
        {
        }
    }
}
