/*
 * Keeps the four asynchronous checklist operations (list all, add, remove, update) as replaceable
 * delegates. Code bound to this object calls whichever implementations were assigned and is told
 * of each reassignment through property-change notification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    public class ChecklistData : NotifyObjectBase
    {
        /// <summary>
        /// Each backing field stays null until it is assigned, and invoking a property's delegate
        /// while it is null throws NullReferenceException.
        /// </summary>
        Func<Task<IList<Checklist>>> _all;
        Func<Checklist, Task<Checklist>> _add;
        Func<Checklist, System.Threading.Tasks.Task > _remove;
        Func<Checklist, Task<Checklist>> _update;

        public Func<Task<IList<Checklist>>> All
        {
            get => _all;
            set
            {
                // Delegate equality compares method and target, so assigning an equivalent
                // delegate raises no notification. The same guard is used by every setter in this
                // class.
                if (Equals(All, value)) return;
                _all = value;
                NotifyOfPropertyChange(nameof(All));
            }
        }

        public Func<Checklist, Task<Checklist>> Add
        {
            get => _add;
            set
            {
                if (Equals(Add, value)) return;
                _add = value;
                NotifyOfPropertyChange(nameof(Add));
            }
        }

        public Func<Checklist, System.Threading.Tasks.Task > Remove
        {
            get => _remove;
            set
            {
                if (Equals(Remove, value)) return;
                _remove = value;
                NotifyOfPropertyChange(nameof(Remove));
            }
        }

        public Func<Checklist, Task<Checklist>> Update
        {
            get => _update;
            set
            {
                if (Equals(Update, value)) return;
                _update = value;
                NotifyOfPropertyChange(nameof(Update));
            }
        }
    }
}
