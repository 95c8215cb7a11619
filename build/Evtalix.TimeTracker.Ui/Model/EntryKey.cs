/*
 * Holds the identifying details of one tracked Outlook item (id, name, addresses, item and
 * inspector references, linked reply id and entry type) as a bindable object. Every setter ignores
 * a value equal to the current one and otherwise stores it and raises a change notification, so
 * bindings hear only real changes. Subject has no field of its own and reads and writes through
 * Name, which keeps the two in step.
 */
using SQLite;

using Evtalix.Framework;

namespace Evtalix.TimeTracker.Ui.Model 
{
    /// <summary>
    /// Key information about a TimeEntry from Outlook
    /// </summary>
    public class EntryKey : NotifyObjectBase
    {
        private string mId;
        private string mName;
        private string mEmail;
        private string mToEmail;
        private string mFromEmail;
        private string mEntryId;
        private System.Guid mInspectorId;
        private string mLinkedId;
        private EntryType mEntryType;

        /// <summary>
        /// Unique identifier for this object 
        /// </summary>
        public string Id
        {
            get { return mId; }
            set
            {
                // The ordinal comparison is case-sensitive, so changing "abc" to "ABC" still
                // stores and notifies, while setting null over null returns early.
                if (string.Equals(mId, value, System.StringComparison.Ordinal)) return;
                mId = value;
                NotifyOfPropertyChange(nameof(Id));
            }
        }

        public string Name {
            get { return mName; }
            set
            {
                if (string.Equals(mName, value, System.StringComparison.Ordinal)) return; 
                mName = value; 
                // Subject is read from Name, so a change here must also announce Subject, or views
                // bound to Subject would keep showing the old text.
                NotifyOfPropertyChange(nameof(Subject));
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string Email
        {
            get { return mEmail; }
            set 
            {
                if (string.Equals(mEmail, value, System.StringComparison.Ordinal)) return; 
                mEmail = value;
                NotifyOfPropertyChange(nameof(Email));
            }
        }

        public string ToEmail {
            get { return mToEmail; }
            set 
            { 
                if (string.Equals(mToEmail, value, System.StringComparison.Ordinal)) return;
                mToEmail = value;
                NotifyOfPropertyChange(nameof(ToEmail));
            }
        }

        public string FromEmail {
            get { return mFromEmail; }
            set
            {
                if (string.Equals(mFromEmail, value, System.StringComparison.Ordinal)) return;
                mFromEmail = value; 
                NotifyOfPropertyChange(nameof(FromEmail));
            }
        }

        public string Subject {
            get { return Name; }
            set
            {
                if (string.Equals(Subject, value, System.StringComparison.Ordinal)) return;
                // Writing through Name stores the value and raises both Subject and Name; the line
                // below then raises Subject once more.
                Name = value; 
                NotifyOfPropertyChange(nameof(Subject));
            }
        }

        // MailItemStub to update when item is loaded
        public string EntryID {
            get { return mEntryId; }
            set
            {
                if (string.Equals(mEntryId, value, System.StringComparison.Ordinal)) return;
                mEntryId = value; 
                NotifyOfPropertyChange(nameof(EntryID));
            }
        }

        // open Inspector to update stub when item is sent
        [Ignore]
        public System.Guid InspectorId
        {
            get { return mInspectorId; }
            set
            {
                // The [Ignore] attribute keeps this value out of the SQLite table, so it lives
                // only in memory. Guids compare by value, so assigning an equal Guid raises no
                // notification.
                if (mInspectorId == value)
                    return;
                mInspectorId = value;
                NotifyOfPropertyChange(nameof(InspectorId));
            }
        }

        // Reply ID that was sent in the header of the message - happens when
        // we create a reply to a message that has not been synchronized yet.
        public string LinkedId {
            get { return mLinkedId; }
            set
            {
                if (string.Equals(mLinkedId, value, System.StringComparison.Ordinal)) return;
                mLinkedId = value;
                NotifyOfPropertyChange(nameof(LinkedId));
            }
        }

        public EntryType EntryType {
            get { return mEntryType; }
            set
            {
                if (mEntryType == value)
                    return;
                mEntryType = value;
                NotifyOfPropertyChange(nameof(EntryType));
            }
        }

        public override string ToString()
        {
            // Produces "#<Id> <EntryType> <Email> '<subject>'", with the subject passed through
            // Truncate with a limit of 13. If that call yields null, the word null is printed
            // instead.
            return $"#{Id} {EntryType} {Email} '{Subject.Truncate(13) ?? "null"}'";
        }
    }
}
