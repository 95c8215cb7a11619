/*
 * Shows the store's active time-tracker entries in a view and keeps them current while the view is
 * active. Activation subscribes to the store's ActiveEntriesUpdated event, whose handler calls
 * BeginRefreshData. OnModelBind replaces Entries with the store's current active entries.
 * Deactivation unsubscribes and resets the data-bind status. The parameterless constructor fills
 * Entries with fixed sample rows and uses no store.
 */
using Evtalix.Framework.Core;
using Evtalix.Framework.Ui;
using System;
using System.Collections.Generic;
using System.Windows;
using Evtalix.TimeTracker.Ui.Model;
using Autofac;
using Caliburn.Micro;

namespace Evtalix.TimeTracker.Ui.ViewModels
{
    public class ActiveTimersViewModel : ViewModelBase
    {
        private IList<TimeTrackerEntryModel> entries;

        public IList<TimeTrackerEntryModel> Entries
        {
            get { return entries; }
            set
            {
                // Assigning the same list instance again changes nothing and raises no
                // PropertyChanged.
                if (Equals(Entries, value)) return;
                entries = value;
                OnPropertyChanged(() => Entries);
            }
        }

        readonly TimeTrackerStore _store;
        readonly IEntryService _entryService;

        public ActiveTimersViewModel() : base(true)
        {
            // Sample rows, including one with empty Email and Subject. This constructor leaves
            // _store and _entryService null, so activation and OpenEntry need the two-argument
            // constructor.
            Entries = new List<TimeTrackerEntryModel>()
            {
                new TimeTrackerEntryModel() { Email = "abc@abc.example", Subject = "Re: Time Spent feature", EntryDate = DateTime.Now.AddMinutes(-30) },
                new TimeTrackerEntryModel() { Email = "", Subject = "", EntryDate = DateTime.Now.AddMinutes(-30) },
                new TimeTrackerEntryModel() { Email = "abc@abc2.example", Subject = "Re 2: Time Spent feature", EntryDate = DateTime.Now.AddMinutes(-90) },
                new TimeTrackerEntryModel() { Email = "n/a", EntryType = EntryType.TaskItem, Subject = "Time Spent task", EntryDate = DateTime.Now.AddMinutes(-130) },
                new TimeTrackerEntryModel() { Email = "Project X", EntryType = EntryType.Activity, Subject = "Activity Y", EntryDate = DateTime.Now.AddMinutes(-130) },
            };
        }
        public ActiveTimersViewModel(TimeTrackerStore store, IEntryService entryService)
        {
            _store = store;
            _entryService = entryService;
        }

        private void _store_ActiveEntriesUpdated(object sender, EventArgs e)
        {
            BeginRefreshData();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Listens for store updates only while active; OnDeactivate removes this same handler.
            _store.ActiveEntriesUpdated += _store_ActiveEntriesUpdated;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Unsubscribing stops refreshes while inactive and releases the store's reference to
            // this view model.
            _store.ActiveEntriesUpdated -= _store_ActiveEntriesUpdated;
            ResetDataBindStatus();
        }

        protected override void OnModelBind()
        {
            Entries = _store.GetActiveEntries();
        }

        public void OpenEntry(TimeTrackerEntryModel entry)
        {
            _entryService.OpenEntry(entry);
        }
        public void OpenTimeSheet()
        {
            IEventAggregator eventAggregator = IoC.Get<IEventAggregator>();
            // The view model opens no window itself; it publishes an event on the UI thread
            // through the aggregator from IoC, for whatever handles ShowTimeSheetWindowEvent.
            eventAggregator.PublishOnUIThread(new ShowTimeSheetWindowEvent());
        }
    }
}
