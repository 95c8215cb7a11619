/*
 * Stores a custom field's definition (field and display names, flags, pattern, order, entity,
 * field type, default value, and lists of available values, value pairs, task type ids, roles and
 * restricted portfolio ids) as a change-notifying entity. Each setter compares the new value with
 * the stored one and calls NotifyOfPropertyChange with the property name only on a difference.
 * Strings compare ordinally; booleans, the enum and the nullable order compare by value;
 * collections compare through the static Equals.
 */
namespace Evtalix.Model
{
    using System.Collections.Generic;
    using Evtalix.Model.Base;

    public class CustomFieldMetadata : EntityBase
    {
        /// <summary>
        /// No field is initialized: strings and collections start null, flags false, order null and
        /// fieldType at the enum's zero value, so readers of the collections must allow for null.
        /// </summary>
        private string fieldName;
        private string displayName;
        private bool isRequired;
        private bool isRestricted;
        private bool isMultiple;
        private string regexp;
        private int? order;
        private string description;
        private string entity;

        private FieldType fieldType;

        private string defaultValue;
        private IList<string> availableValues;
        private IDictionary<string, string> valuePairs;
        private IList<int> taskTypeIds;
        private IList<int> roles;
        private IList<int> restrictedPortfolioIds;

        #region  Public Properties

        public string FieldName
        {
            get { return fieldName; }
            set
            {
                // Ordinal, case-sensitive comparison: "Name" to "name" notifies, null to null does
                // not.
                if (string.Equals(fieldName, value, System.StringComparison.Ordinal))
                    return;
                fieldName = value;
                NotifyOfPropertyChange("FieldName");
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (string.Equals(displayName, value, System.StringComparison.Ordinal))
                    return;
                displayName = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        public bool IsRequired
        {
            get { return isRequired; }
            set
            {
                // Plain value comparison; setting true when already true raises nothing.
                if (isRequired == value)
                    return;
                isRequired = value;
                NotifyOfPropertyChange("IsRequired");
            }
        }

        public bool IsRestricted
        {
            get { return isRestricted; }
            set
            {
                if (isRestricted == value)
                    return;
                isRestricted = value;
                NotifyOfPropertyChange("IsRestricted");
            }
        }

        public bool IsMultiple
        {
            get { return isMultiple; }
            set
            {
                if (isMultiple == value)
                    return;
                isMultiple = value;
                NotifyOfPropertyChange("IsMultiple");
            }
        }

        public string Regexp
        {
            get { return regexp; }
            set
            {
                if (string.Equals(regexp, value, System.StringComparison.Ordinal))
                    return;
                regexp = value;
                NotifyOfPropertyChange("Regexp");
            }
        }

        public int? Order
        {
            get { return order; }
            set
            {
                // Nullable<int> equality: null equals only null, so going from null to 0 counts as
                // a change and notifies, while 3 to 3 does not.
                if (Order.Equals(value))
                    return;
                order = value;
                NotifyOfPropertyChange("Order");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (string.Equals(description, value, System.StringComparison.Ordinal))
                    return;
                description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        public string Entity
        {
            get { return entity; }
            set
            {
                if (string.Equals(entity, value, System.StringComparison.Ordinal))
                    return;
                entity = value;
                NotifyOfPropertyChange("Entity");
            }
        }

        /// <summary>
        /// The property is named FieldTypeEnum while its field is fieldType, and the notification
        /// carries the property name "FieldTypeEnum".
        /// </summary>
        public FieldType FieldTypeEnum
        {
            get { return fieldType; }
            set
            {
                if (fieldType == value)
                    return;
                fieldType = value;
                NotifyOfPropertyChange("FieldTypeEnum");
            }
        }

        public string DefaultValue
        {
            get { return defaultValue; }
            set
            {
                if (string.Equals(defaultValue, value, System.StringComparison.Ordinal))
                    return;
                defaultValue = value;
                NotifyOfPropertyChange("DefaultValue");
            }
        }

        public IList<string> AvailableValues
        {
            get { return availableValues; }
            set
            {
                // The static Equals defers to the instance's Equals; for List<string> that is
                // reference identity, so a new list with the same items notifies and in-place
                // edits to the current list raise nothing.
                if (Equals(AvailableValues, value))
                    return;
                availableValues = value;
                NotifyOfPropertyChange("AvailableValues");
            }
        }

        public IDictionary<string, string> ValuePairs
        {
            get { return valuePairs; }
            set
            {
                // Same reference-based check for the dictionary; replacing one Dictionary with
                // another holding the same pairs still notifies.
                if (Equals(ValuePairs, value))
                    return;
                valuePairs = value;
                NotifyOfPropertyChange("ValuePairs");
            }
        }

        public IList<int> TaskTypeIds
        {
            get { return taskTypeIds; }
            set
            {
                // As with the other collections, assigning null when the field is already null
                // counts as equal and raises nothing, but replacing a populated list with null
                // notifies.
                if (Equals(TaskTypeIds, value))
                    return;
                taskTypeIds = value;
                NotifyOfPropertyChange("TaskTypeIds");
            }
        }

        public IList<int> Roles
        {
            get { return roles; }
            set
            {
                if (Equals(Roles, value))
                    return;
                roles = value;
                NotifyOfPropertyChange("Roles");
            }
        }

        public IList<int> RestrictedPortfolioIds
        {
            get { return restrictedPortfolioIds; }
            set
            {
                if (Equals(RestrictedPortfolioIds, value))
                    return;
                restrictedPortfolioIds = value;
                NotifyOfPropertyChange("RestrictedPortfolioIds");
            }
        }

        #endregion
    }
}
