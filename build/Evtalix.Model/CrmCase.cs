/*
 * CRM case record linking a project and an assigned user, with contract and next-action dates,
 * contact details, a price with its currency, and cancel and finish flags. Every setter first
 * compares the old and new values and calls NotifyOfPropertyChange with the property's name only
 * when they differ.
 */
using Evtalix.Model.Base;
using System;

namespace Evtalix.Model
{
    public class CrmCase : AuditedEntityBase<CrmCase>
    {
        EntityRef<Project> _project;
        EntityRef<User> _assignedTo;
        DateTime? _contractDate, _nextActionDate;
        string _email, _telephone, _currency;
        decimal _price;
        bool _isCanceled, _isFinished;

        /// <summary>
        /// The EntityRef comparison goes through object.Equals, so a different instance counts as a
        /// change unless its Equals says otherwise.
        /// </summary>
        public EntityRef<Project> Project
        {
            get { return _project; }
            set
            {
                if ( object.Equals(this.Project,value)) return;
                _project = value; NotifyOfPropertyChange("Project");
            }
        }

        public EntityRef<User> AssignedTo
        {
            get { return _assignedTo; }
            set
            {
                if (object.Equals(AssignedTo, value)) return;
                _assignedTo = value; NotifyOfPropertyChange("AssignedTo");
            }
        }

        /// <summary>
        /// Null and a date compare unequal, so clearing ContractDate counts as a change, while two
        /// nulls compare equal and return early.
        /// </summary>
        public DateTime? ContractDate
        {
            get { return _contractDate; }
            set
            {
                if (object.Equals(ContractDate, value)) return;
                _contractDate = value; NotifyOfPropertyChange("ContractDate");
            }
        }

        public DateTime? NextActionDate
        {
            get { return _nextActionDate; }
            set
            {
                if (object.Equals(NextActionDate, value)) return;
                _nextActionDate = value; NotifyOfPropertyChange("NextActionDate");
            }
        }

        /// <summary>
        /// The ordinal comparison is case-sensitive: changing "abc" to "ABC" counts as a change,
        /// while assigning null over null does not.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value; NotifyOfPropertyChange("Email");
            }
        }

        public string Telephone
        {
            get { return _telephone; }
            set
            {
                if (string.Equals(_telephone, value, StringComparison.Ordinal)) return;
                _telephone = value; NotifyOfPropertyChange("Telephone");
            }
        }

        /// <summary>
        /// decimal.Equals compares numeric value, so replacing 10.0m with 10.00m returns early even
        /// though the scale differs.
        /// </summary>
        public decimal Price
        {
            get { return _price; }
            set
            {
                if (decimal.Equals(_price, value)) return;
                _price = value; NotifyOfPropertyChange("Price");
            }
        }

        /// <summary>
        /// Currency is stored as free text beside Price, and nothing here validates or converts it.
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set
            {
                if ( string.Equals(_currency, value, StringComparison.Ordinal)) return;
                _currency = value; NotifyOfPropertyChange("Currency");
            }
        }

        

        /// <summary>
        /// IsCanceled and IsFinished are set independently, and this class does not stop both from
        /// being true at once.
        /// </summary>
        public bool IsCanceled
        {
            get { return _isCanceled; }
            set
            {
                if ( _isCanceled == value) return;
                _isCanceled = value; NotifyOfPropertyChange("IsCanceled");
            }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            set
            {
                if ( _isFinished == value) return;
                _isFinished = value; NotifyOfPropertyChange("IsFinished");
            }
        }


    }
}
