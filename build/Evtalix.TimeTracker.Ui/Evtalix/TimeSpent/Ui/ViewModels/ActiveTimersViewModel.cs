/*
 * Shows the time-spent entries that are currently active and reloads them when the store reports a
 * change. With the store and service constructor, OnInitialize subscribes to the store's
 * ActiveEntriesUpdated stream, and each notification starts BeginRefreshData. OnModelBind then
 * copies the store's active entries into Entries. Deactivation resets the bind status, and
 * OpenEntry passes a chosen entry to the entry service. The parameterless constructor passes true
 * to the base and fills Entries with fixed sample rows.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.TimeSpent.Ui.Model;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
    public class ActiveTimersViewModel : ViewModelBase
    {
        private readonly TimeSpentStore _store;
        private readonly IEntryService _entryService;
        private IList<TimeSpentEntryModel> _entries;

        public IList<TimeSpentEntryModel> Entries
        {
            get { return _entries; }
            set
            {
                if (ReferenceEquals(_entries, value)) return;
                _entries = value;
                NotifyOfPropertyChange(() => Entries);
            }
        }

        /// <summary>
        /// The sample rows start 30, 30, 90, 130 and 130 minutes in the past. Three keep the
        /// default entry type, one is a task item and one is an activity.
        /// </summary>
        public ActiveTimersViewModel()
            : base(true)
        {
            Entries = new List<TimeSpentEntryModel>
            {
                new TimeSpentEntryModel
                {
                    Email = "someone@sample.example",
                    Subject = "Re: Time Spent feature",
                    EntryDate = DateTime.Now.AddMinutes(-30),
                },
                new TimeSpentEntryModel
                {
                    Email = "",
                    Subject = "",
                    EntryDate = DateTime.Now.AddMinutes(-30),
                },
                new TimeSpentEntryModel
                {
                    Email = "someone@sample2.example",
                    Subject = "Re 2: Time Spent feature",
                    EntryDate = DateTime.Now.AddMinutes(-90)
                },
                new TimeSpentEntryModel
                {
                    Email = "n/a",
                    EntryType = EntryType.TaskItem,
                    Subject = "Time Spent task",
                    EntryDate = DateTime.Now.AddMinutes(-130),
                },
                new TimeSpentEntryModel
                {
                    Email = "Project X",
                    EntryType = EntryType.Activity,
                    Subject = "Activity Y",
                    EntryDate = DateTime.Now.AddMinutes(-130),
                },
            };
            // Ping is applied to every sample entry once the list is complete.
            Entries.Apply(x => x.Ping());
        }
        public ActiveTimersViewModel(TimeSpentStore store, IEntryService entryService)
        {
            _store = store;
            _entryService = entryService;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The value each notification carries is ignored, and a full refresh starts instead.
            // DisposeWith ties the subscription's lifetime to Handlers.
            _store.ActiveEntriesUpdated
                .Subscribe(l => BeginRefreshData())
                .DisposeWith(Handlers);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // The bind status is reset only after the base deactivation has run.
            ResetDataBindStatus();
        }

        protected override void OnModelBind()
        {
            // The store's list replaces Entries as a whole, and notification fires only when the
            // instance differs.
            Entries = _store.GetActiveEntries();
        }


        public void OpenEntry(TimeSpentEntryModel entry)
        {
            _entryService.OpenEntry(entry);
        }
    }
}
