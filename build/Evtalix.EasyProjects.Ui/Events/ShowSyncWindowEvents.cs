/*
 * Observable progress state for synchronization runs, meant for binding to a progress display.
 * ProgressInfo holds counters, status flags and texts. Each setter raises a change notification
 * only when the value actually changes. The subclasses replace Subject with text built from
 * Processed and Total, one wording per kind of sync. Setting Completed to true also moves
 * Processed up to Total.
 */
using Evtalix.Framework;

namespace Evtalix.EasyProjects.Ui.Events
{
    public class CalendarSyncProgressInfo : ProgressInfo
    {
        /// <summary>
        /// Computed on every read, e.g. Processed 3 and Total 10 gives "Processed 3 of 10 events.";
        /// only the getter is overridden, so the text comes from the counts and not from the stored
        /// subject field.
        /// </summary>
        public override string Subject => $"Processed {Processed} of {Total} events.";
    }

    public class TaskCalendarSyncProgressInfo : ProgressInfo
    {
        public override string Subject => $"Processed {Processed} of {Total} task event.";
    }
    
    public class ContactsSyncProgressInfo : ProgressInfo
    {
        public override string Subject => $"Imported {Processed} of {Total} contacts.";
    }
    
    public class CustomersSyncProgressInfo : ProgressInfo
    {
        public override string Subject => $"Imported {Processed} of {Total} customers.";
    }
    
    public class InboxSyncProgressInfo : ProgressInfo
    {
        public override string Subject => $"Processed {Processed} of {Total} Activity events.";
    }
    
    /// <summary>
    /// Base progress model; each field below backs exactly one notifying property.
    /// </summary>
    public class ProgressInfo : NotifyObjectBase
    {
        #region Private members

        private int _processed;
        private int _total;
        private int _deletedCount;
        private int _insertedCount;
        private int _updatedCount;
        private int _errorsCount;
        private bool _completed;
        private bool _isFailed;
        private string _subject;
        private string _subSubject;
        private string _errorMessage;
        #endregion

        #region Properties
 
        public int Processed
        {
            get { return _processed; }
            set
            {
                // Equal values return early so bindings are not notified for no-op assignments;
                // every property in this class uses the same guard.
                if (_processed == value)
                    return;

                _processed = value;
                NotifyOfPropertyChange("Processed");
            }
        }


        public int Total
        {
            get { return _total; }
            set
            {
                if (_total == value)
                    return;

                _total = value;
                NotifyOfPropertyChange("Total");
            }
        }

        public int DeletedCount
        {
            get { return _deletedCount; }
            set
            {
                if (_deletedCount == value)
                    return;

                _deletedCount = value;
                NotifyOfPropertyChange("DeletedCount");
            }
        }

        public int InsertedCount
        {
            get { return _insertedCount; }
            set
            {
                if (_insertedCount == value)
                    return;

                _insertedCount = value;
                NotifyOfPropertyChange("InsertedCount");
            }
        }

        public int UpdatedCount
        {
            get { return _updatedCount; }
            set
            {
                if (_updatedCount == value)
                    return;

                _updatedCount = value;
                NotifyOfPropertyChange("UpdatedCount");
            }
        }

        public int ErrorsCount
        {
            get { return _errorsCount; }
            set
            {
                if (_errorsCount == value)
                    return;

                _errorsCount = value;
                NotifyOfPropertyChange("ErrorsCount");
            }
        }

        public bool Completed
        {
            get { return _completed; }
            set
            {
                if (_completed == value)
                    return;

                // The field is stored before Processed changes, so a handler of the Processed
                // notification already sees Completed as true.
                _completed = value;
                // For progress bar getting closer to the end
                if (value)
                    Processed = Total;

                NotifyOfPropertyChange("Completed");
            }
        }

        public bool IsFailed
        {
            get { return _isFailed; }
            set
            {
                if (_isFailed == value)
                    return;

                _isFailed = value;
                NotifyOfPropertyChange("IsFailed");
            }
        }


        /// <summary>
        /// Virtual so a subclass can supply computed text; the static string.Equals compares
        /// ordinally and treats two nulls as equal, so assigning null over null raises nothing.
        /// </summary>
        public virtual string Subject
        {
            get { return _subject; }
            set
            {
                if (string.Equals(_subject, value))
                    return;

                _subject = value;
                NotifyOfPropertyChange("Subject");
            }
        }

        public virtual string SubSubject
        {
            get { return _subSubject; }
            set
            {
                if (string.Equals(_subSubject, value))
                    return;

                _subSubject = value;
                NotifyOfPropertyChange("SubSubject");
            }
        }

        public virtual string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (string.Equals(_errorMessage, value))
                    return;

                _errorMessage = value;
                NotifyOfPropertyChange("ErrorMessage");
            }
        }
        #endregion
    }
}
