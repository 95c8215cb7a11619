/*
 * XAML markup extension that turns an enum type into an array of value and description pairs, for
 * example as the items of a list control. The constructor validates the type through the EnumType
 * setter, which accepts nullable enums by checking their underlying type. ProvideValue unwraps the
 * type the same way, calls Enum.GetValues and pairs each value with the text returned by the
 * GetEnumDescription extension.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using Evtalix.Framework.Extensions;

namespace Evtalix.Framework.Ui.Helpers
{
    public class EnumerationExtension : MarkupExtension
    {
        private Type _enumType;

        public EnumerationExtension(Type enumType)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType", "[NullGuard] enumType is null.");
            }
            this.EnumType = enumType;
        }

        public Type EnumType
        {
            get
            {
                if (this._enumType == null)
                {
                    throw new InvalidOperationException("[NullGuard] Return value of property 'System.Type Evtalix.Framework.Ui.Helpers.EnumerationExtension::EnumType()' is null.");
                }
                return this._enumType;
            }
            private set
            {
                if (this._enumType == value)
                {
                    return;
                }
                // Unwraps Nullable<T> so that, for example, typeof(DayOfWeek?) passes the check as
                // DayOfWeek, while the original nullable type is the one that gets stored.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;
                if(enumType.IsEnum == false)
                    throw new ArgumentException("Type must be an Enum.");
                this._enumType = value;
            }
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider", "[NullGuard] serviceProvider is null.");
            }
            Type t = this.EnumType;
            // Result order follows Enum.GetValues, which sorts by underlying value rather than by
            // declaration order. Each Value is the boxed enum member, so a binding that uses it as
            // SelectedValue receives the enum, not the description.
            var enumValues =
                Enum.GetValues(Nullable.GetUnderlyingType(t) ?? t).Cast<Enum>()
                    .Select(enumValue => new EnumerationMember
                        {
                            Value = enumValue,
                            Description = enumValue.GetEnumDescription()
                        })
                    .ToArray();
            if (enumValues == null)
            {
                throw new InvalidOperationException("[NullGuard] Return value of method 'System.Object Evtalix.Framework.Ui.Helpers.EnumerationExtension::ProvideValue(System.IServiceProvider)' is null.");
            }
            return enumValues;
        }

        #region Enumeration Member
        /// <summary>
        /// Row type produced by ProvideValue: Description is the display text and Value is the
        /// boxed enum member.
        /// </summary>
        public class EnumerationMember
        {
            public string Description
            {
                get;
                set;
            }
            public object Value
            {
                get;
                set;
            }
        }
        #endregion
    }
}
