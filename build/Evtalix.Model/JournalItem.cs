/*
 * A journal entry recording who made a change, when, and on which task and project, with an
 * optional note and a list of property changes. The scalar setters compare the old and new values
 * and call NotifyOfPropertyChange only when they differ.
 */
using Evtalix.Model.Base;
using System;
using System.Collections.Generic;

namespace Evtalix.Model
{
	public class JournalItem : EntityBase
    {
        int _userId;
        string _userName;
        DateTime _createdOn;
        int _taskId;
        int _projectId;
        string _note;
        /// <summary>
        /// Changes starts as null, not as an empty list, until it is assigned.
        /// </summary>
        List<JournalPropertyChange> _changes;

        public int UserId
        {
            get { return _userId; }
            set
            {
                if (_userId == value) return;
                _userId = value; NotifyOfPropertyChange("UserId");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal)) return;
                _userName = value; NotifyOfPropertyChange("UserName");
            }
        }

        /// <summary>
        /// DateTime.Equals compares ticks only, so two values with the same ticks but a different
        /// Kind count as equal and do not notify.
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set
            {
                if (DateTime.Equals(_createdOn, value)) return;
                _createdOn = value; NotifyOfPropertyChange("CreatedOn");
            }
        }

        public int TaskId
        {
            get { return _taskId; }
            set
            {
                if (_taskId == value) return;
                _taskId = value; NotifyOfPropertyChange("TaskId");
            }
        }

        public int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId == value) return;
                _projectId = value; NotifyOfPropertyChange("ProjectId");
            }
        }

        public string Note
        {
            get { return _note; }
            set
            {
                if (string.Equals(_note, value, StringComparison.Ordinal)) return;
                _note = value; NotifyOfPropertyChange("Note");
            }
        }

        /// <summary>
        /// object.Equals on a List compares references, so assigning a new list with the same items
        /// still notifies. Adding to or removing from the current list never passes through this
        /// setter.
        /// </summary>
        public List<JournalPropertyChange> Changes
        {
            get { return _changes; }
            set
            {
                if (object.Equals(Changes, value)) return;
                _changes = value; NotifyOfPropertyChange("Changes");
            }
        }
    }
}
