using System;
using System.Linq;
using System.Windows.Markup;
using Caliburn.Micro;
using Evtalix.Framework.Extensions;

namespace Evtalix.Framework.Ui
{
	/// <summary>
	/// XAML markup extension that returns a picker's items for an enum. Each item carries the
	/// value, its description and its display name.
	/// </summary>
	public class EnumerationExtension : MarkupExtension
	{
		#region ShadowVariables
		private Type _enumType;
		#endregion

		#region Properties

		/// <summary>
		/// When true, Value holds the Int32 of each member instead of the enum, for binding to int
		/// properties. Convert.ToInt32 overflows for enums whose values exceed the Int32 range.
		/// </summary>
		public bool ValueTypeIsInt { get; set; }

		/// <summary>
		/// Enumeration type.
		/// </summary>
		public Type EnumType
		{
			get { return _enumType; }

			private set
			{
				if (_enumType == value)
					return;

				// Nullable enums such as MyEnum? are accepted. The nullable type itself is stored
				// in _enumType.
				var enumType = Nullable.GetUnderlyingType(value) ?? value;

				if (enumType.IsEnum == false)
					throw new ArgumentException("Type must be an Enum.");

				_enumType = value;
			}
		}
		#endregion

		#region Ctor

		public EnumerationExtension(Type enumType)
		{
			this.EnumType = enumType;
		}
		#endregion
		#region Methods

		/// <summary>
		/// When overridden in a derived class, returns an object that is provided as the value of the target property for this markup extension.
		/// </summary>
		/// <returns>The object value to set on the property where the extension is applied.</returns>
		/// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// Enum.GetValues returns members in the order of their numeric values, not their
			// declaration order. Aliases with the same value each produce an item.
			var enumValues =
				Enum.GetValues(Nullable.GetUnderlyingType(EnumType) ?? EnumType)
					.Cast<Enum>()
					.Select(
						enumValue =>
						new EnumerationMember
						{
							Value =
								ValueTypeIsInt
									? (object) Convert.ToInt32(enumValue)
									: enumValue,
							Description = enumValue.GetEnumDescription(),
							DisplayName =
								GetEnumDisplayName(enumValue)
						});

			return enumValues.ToArray();
		}

		public string GetEnumDisplayName(Enum value)
		{
			var displayNameAttrs =
				(Settings.Meta.EnumDisplayNameAttribute[])
				value.GetType()
					 .GetField(value.ToString())
					 .GetCustomAttributes(typeof (Settings.Meta.EnumDisplayNameAttribute), false);
			if (displayNameAttrs.Length == 0)
				return value.ToString();
			return displayNameAttrs[0].DisplayName;
		}

		#endregion

		#region Nested type: EnumerationMember

		public class EnumerationMember
		{
			public string Description { get; set; }
			public object Value { get; set; }
			public object DisplayName { get; set; }
		}

		#endregion
	}
}
