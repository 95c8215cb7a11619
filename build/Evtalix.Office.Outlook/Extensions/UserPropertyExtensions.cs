/*
 * Reads and writes named custom user properties on task and mail items. Each public overload takes
 * the item's UserProperties collection and hands it to a private helper, which looks up the name
 * with Find(name, true). Every COM object obtained is wrapped by WithComCleanup and disposed at
 * the end of its using block. EncodePropertyName and GetOlFormat prepare names and format
 * arguments for such properties.
 */
using System.Runtime.InteropServices;
using Evtalix.Framework;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Extensions
{
	public static class UserPropertyExtensions
	{
		public const string CustomSuffix = " (Custom)";

		public static T GetPropertyValue<T>(this _TaskItem taskItem, string name, T defaultValue)
		{
			using (var uProp = taskItem.UserProperties.WithComCleanup())
			{
				return GetPropertyValue(uProp.Resource, name, defaultValue);
			}
		}

		public static T GetPropertyValue<T>(this MailItem taskItem, string name, T defaultValue)
		{
			using (var uProp = taskItem.UserProperties.WithComCleanup())
			{
				return GetPropertyValue(uProp.Resource, name, defaultValue);
			}
		}

		public static void SetPropertyStringValue(this _TaskItem taskItem, string name, string value)
		{
			using (var uProp = taskItem.UserProperties.WithComCleanup())
			{
				SetPropertyStringValue(uProp.Resource, name, value);
			}
		}
		public static void SetPropertyStringValue(this MailItem item, string name, string value)
		{
			using (var uProp = item.UserProperties.WithComCleanup())
			{
				SetPropertyStringValue(uProp.Resource, name, value);
			}
		}

		private static T GetPropertyValue<T>(UserProperties userProperties, string name, T defaultValue)
		{
			using (var uProp = userProperties.Find(name, true).WithComCleanup())
			{
				if (uProp.Resource == null)
				{
					return defaultValue;
				}

				// The stored value is cast directly to T, so a value of another type throws
				// InvalidCastException instead of returning defaultValue.
				return (T) uProp.Resource.Value;
			}
		}

		private static void SetPropertyStringValue(UserProperties userProperties, string name, string value)
		{
			using (var p = userProperties.Find(name, true).WithComCleanup())
			{
				// An existing property keeps its type and just receives the string. A missing one
				// is added as olText on this item only, not as a folder field.
				if (p.Resource != null)
				{
					p.Resource.Value = value;
					return;
				}

				using (var a = userProperties.Add(name, OlUserPropertyType.olText, false).WithComCleanup())
				{
					a.Resource.Value = value;
				}
			}
		}

		public static string EncodePropertyName(this string name)
		{
			if (name.IsNullOrEmpty())
			{
				return string.Empty;
			}

			name = name.Replace('#', ' ');
			name = name.Replace('_', ' ');
			name = name.Replace('[', '(');
			name = name.Replace(']', ')');
			// Running the replacement twice shrinks runs of up to four spaces to one. For example,
			// "A_#B" becomes "A  B" and then "A B".
			name = name.Replace("  ", " ");
			name = name.Replace("  ", " ");

			// "Requested_By" becomes "Requested By" and then "Requested By (Custom)".
			if (name == "Comments" || name == "Notes" || name == "Requested By")
			{
				name += CustomSuffix;
			}

			return name.Truncate(64);
		}

		public static object GetOlFormat(this OlUserPropertyType type, bool doNotFormatIntegerType, bool shortDate)
		{
			if (type == OlUserPropertyType.olInteger && !doNotFormatIntegerType)
			{
				return OlFormatNumber.olFormatNumberAllDigits;
			}

			if (type == OlUserPropertyType.olDateTime && shortDate)
			{
				return OlFormatDateTime.olFormatDateTimeShortDayDate;
			}

			// Type.Missing makes COM interop omit the optional format argument.
			return System.Type.Missing;
		}
	}
}
