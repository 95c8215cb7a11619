namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// A custom field definition (inner/customfields). EntityID tells which task types it applies
	/// to; IsNumeric tells an integer from a decimal Numeric field.
	/// </summary>
	public class CustomFieldMeta
	{
		public int FieldID { get; set; }

		public string FieldName { get; set; }

		public string DisplayName { get; set; }

		public string Description { get; set; }

		public CustomFieldDataType FieldDataTypeID { get; set; }

		public bool? IsNumeric { get; set; }

		public bool? IsIdentity { get; set; }

		public bool IsRequired { get; set; }

		public bool IsRestricted { get; set; }

		public int EntityID { get; set; }

		public int? Order { get; set; }
	}

	/// <summary>
	/// One value of a list custom field (../v2/customfieldvalues).
	/// </summary>
	public class CustomFieldMetaListValue
	{
		public int FieldValueID { get; set; }

		public int FieldID { get; set; }

		public string Value { get; set; }

		public int? Order { get; set; }
	}

	/// <summary>
	/// The field a custom field value belongs to.
	/// </summary>
	public class CustomFieldForType
	{
		public int FieldID { get; set; }
	}

	/// <summary>
	/// A task's value of one custom field: sent as CustomFieldID with Field1 to Field5, read with
	/// Field and Value.
	/// </summary>
	public class CustomFieldValue
	{
		public int CustomFieldID { get; set; }

		public CustomFieldForType Field { get; set; }

		public string Value { get; set; }

		public string Field1 { get; set; }

		public string Field2 { get; set; }

		public string Field3 { get; set; }

		public string Field4 { get; set; }

		public string Field5 { get; set; }
	}
}
