/*
 * Holds a calendar event's text, time span and creator as properties that notify only on a real
 * change; EventId reads and writes the string Id, giving 0 when ToIdNullable yields null.
 */
using System;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A calendar event of the service, synced to the Outlook calendar.
    /// </summary>
    public class Event : EntityBase
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int EventId
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        private string _description;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private int _creatorId;
        private string _creatorName;
        private User _creator;

        public string Description
        {
            get => _description;
            set { if (_description == value) return; _description = value; NotifyOfPropertyChange(nameof(Description)); }
        }

        public DateTime? StartDate
        {
            get => _startDate;
            // Start and end are stored separately with no check between them, so an end before the
            // start is kept as given.
            set { if (_startDate == value) return; _startDate = value; NotifyOfPropertyChange(nameof(StartDate)); }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set { if (_endDate == value) return; _endDate = value; NotifyOfPropertyChange(nameof(EndDate)); }
        }

        public int CreatorId
        {
            get => _creatorId;
            set { if (_creatorId == value) return; _creatorId = value; NotifyOfPropertyChange(nameof(CreatorId)); }
        }

        public string CreatorName
        {
            get => _creatorName;
            set { if (_creatorName == value) return; _creatorName = value; NotifyOfPropertyChange(nameof(CreatorName)); }
        }

        public User Creator
        {
            get => _creator;
            // Creator, CreatorId and CreatorName are set independently, and changing one leaves
            // the other two as they were. The object is compared with Equals, so an equal User
            // raises no notification.
            set { if (Equals(_creator, value)) return; _creator = value; NotifyOfPropertyChange(nameof(Creator)); }
        }
    }
}
