/*
 * Lists the values an enum type declares by reading its literal (const) fields, which leaves out
 * the enum's instance value field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evtalix.Framework.Settings.Provider
{
	public static class EnumHelper
	{
		public static IEnumerable<T> GetValues<T>()
		{
			// GetValues<T> is not an iterator, so a non-enum T throws at call time; OfType<T> then
			// casts each boxed value.
			return GetValues(typeof(T)).OfType<T>();
		}

		public static IEnumerable<object> GetValues(Type enumType)
		{
			if (!enumType.IsEnum)
			{
				throw new ArgumentException("enumType must be an Enum type", nameof(enumType));
			}

			// Each field is static, so the argument to GetValue is ignored; an alias member yields
			// its value a second time.
			return enumType.GetFields().Where(field => field.IsLiteral).Select(field => field.GetValue(enumType));
		}
	}
}
