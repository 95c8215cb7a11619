/*
 * Holds a customer's contact, address and rate fields as change-notifying properties on
 * EntityBase. Each setter compares the new value with the stored one and raises a property change
 * only when they differ, so assigning the same value again is silent. CustomerId keeps no field of
 * its own and reads and writes the string Id.
 */
using System;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A customer (client company) of the service, synced to the Outlook contacts.
    /// </summary>
    public class Customer : EntityBase, IHasLastModificationDate
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int CustomerId
        {
            // Whenever ToIdNullable gives null for the Id, this reads as 0, so callers cannot tell
            // that case from an id of 0 by this property alone.
            get => Id.ToIdNullable() ?? 0;
            // Writing the number replaces Id, so Id and CustomerId always describe the same value.
            set => Id = value.ToIdString();
        }

        private string _description;
        private bool _enabled;
        private string _address1;
        private string _address2;
        private string _city;
        private string _state;
        private string _country;
        private string _postalCode;
        private string _phone1;
        private string _phone2;
        private string _fax;
        private decimal? _hourlyRate;
        private DateTime? _lastModificationDate;

        public string Description
        {
            get => _description;
            // String == compares text, not references, so assigning an equal string built
            // elsewhere raises no notification.
            set { if (_description == value) return; _description = value; NotifyOfPropertyChange(nameof(Description)); }
        }

        public bool Enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; NotifyOfPropertyChange(nameof(Enabled)); }
        }

        public string Address1
        {
            get => _address1;
            set { if (_address1 == value) return; _address1 = value; NotifyOfPropertyChange(nameof(Address1)); }
        }

        public string Address2
        {
            get => _address2;
            set { if (_address2 == value) return; _address2 = value; NotifyOfPropertyChange(nameof(Address2)); }
        }

        public string City
        {
            get => _city;
            set { if (_city == value) return; _city = value; NotifyOfPropertyChange(nameof(City)); }
        }

        public string State
        {
            get => _state;
            set { if (_state == value) return; _state = value; NotifyOfPropertyChange(nameof(State)); }
        }

        public string Country
        {
            get => _country;
            set { if (_country == value) return; _country = value; NotifyOfPropertyChange(nameof(Country)); }
        }

        public string PostalCode
        {
            get => _postalCode;
            set { if (_postalCode == value) return; _postalCode = value; NotifyOfPropertyChange(nameof(PostalCode)); }
        }

        public string Phone1
        {
            get => _phone1;
            set { if (_phone1 == value) return; _phone1 = value; NotifyOfPropertyChange(nameof(Phone1)); }
        }

        public string Phone2
        {
            get => _phone2;
            set { if (_phone2 == value) return; _phone2 = value; NotifyOfPropertyChange(nameof(Phone2)); }
        }

        public string Fax
        {
            get => _fax;
            set { if (_fax == value) return; _fax = value; NotifyOfPropertyChange(nameof(Fax)); }
        }

        public decimal? HourlyRate
        {
            get => _hourlyRate;
            // The lifted == on decimal? treats two nulls as equal and a null against 0 as
            // different, so clearing a rate of 0 to null notifies.
            set { if (_hourlyRate == value) return; _hourlyRate = value; NotifyOfPropertyChange(nameof(HourlyRate)); }
        }

        public DateTime? LastModificationDate
        {
            get => _lastModificationDate;
            // Setting the same date again, or null over null, raises no notification.
            set { if (_lastModificationDate == value) return; _lastModificationDate = value; NotifyOfPropertyChange(nameof(LastModificationDate)); }
        }
    }
}
