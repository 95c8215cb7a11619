using System.Collections.Generic;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A custom field with its value on one task or project. What describes the field (id, names,
    /// type, allowed values, task types, restrictions) is read from and written to Metadata; the
    /// value and the visibility belong to this instance.
    /// </summary>
    public class CustomField : EntityBase
    {
        private IList<string> _values;
        private bool _isVisible;

        public CustomField() : this(new CustomFieldMetadata())
        {
        }

        public CustomField(CustomFieldMetadata metadata)
        {
            Metadata = metadata;
        }

        public CustomFieldMetadata Metadata { get; }

        public override string Id
        {
            get => Metadata.Id;
            set => Metadata.Id = value;
        }

        public override string Name
        {
            get => Metadata.Name;
            set => Metadata.Name = value;
        }

        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int FieldId
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        public string FieldName
        {
            get => Metadata.FieldName;
            set => Metadata.FieldName = value;
        }

        public string DisplayName
        {
            get => Metadata.DisplayName;
            set => Metadata.DisplayName = value;
        }

        public string Description
        {
            get => Metadata.Description;
            set => Metadata.Description = value;
        }

        public FieldType FieldTypeEnum
        {
            get => Metadata.FieldTypeEnum;
            set => Metadata.FieldTypeEnum = value;
        }

        public bool IsMultiple
        {
            get => Metadata.IsMultiple;
            set => Metadata.IsMultiple = value;
        }

        public bool IsRestricted
        {
            get => Metadata.IsRestricted;
            set => Metadata.IsRestricted = value;
        }

        public IList<string> AvailableValues
        {
            get => Metadata.AvailableValues;
            set => Metadata.AvailableValues = value;
        }

        /// <summary>
        /// Ids of the portfolios a restricted field is shown for.
        /// </summary>
        public IList<int> RestrictedValues
        {
            get => Metadata.RestrictedPortfolioIds;
            set => Metadata.RestrictedPortfolioIds = value;
        }

        /// <summary>
        /// Ids of the task types the field belongs to.
        /// </summary>
        public IList<int> TaskTypes
        {
            get => Metadata.TaskTypeIds;
            set => Metadata.TaskTypeIds = value;
        }

        /// <summary>
        /// The value as text, one item per selected value of a multiple field. Replacing the list
        /// notifies; changing items inside it does not.
        /// </summary>
        public IList<string> Values
        {
            get => _values;
            set { if (Equals(_values, value)) return; _values = value; NotifyOfPropertyChange(nameof(Values)); }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set { if (_isVisible == value) return; _isVisible = value; NotifyOfPropertyChange(nameof(IsVisible)); }
        }

        /// <summary>
        /// The value slots a service writes the field's values to: the first five of Values, null
        /// past the last one.
        /// </summary>
        public string Field1 => ValueAt(0);
        public string Field2 => ValueAt(1);
        public string Field3 => ValueAt(2);
        public string Field4 => ValueAt(3);
        public string Field5 => ValueAt(4);

        private string ValueAt(int index) => Values != null && Values.Count > index ? Values[index] : null;
    }
}
