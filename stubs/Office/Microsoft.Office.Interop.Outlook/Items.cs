// Stand-in for the Outlook object model: the items of a folder (or a restricted set of them), with Outlook's
// filter strings: terms "[Field] op value" (or "\"DASL name\"" for a field), joined by AND / OR; a field is a user
// property of the item or one of its own properties, a value a number or a quoted string (a date in the local
// format).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
	public class ItemsClass : Items
	{
		private readonly FolderClass _folder;
		private readonly List<ItemBase> _fixed;

		internal ItemsClass(FolderClass folder, List<ItemBase> items)
		{
			_folder = folder;
			_fixed = items;
		}

		public int Count => List.Count;

		/// <summary>A new, unsaved item of the folder: Type is an OlItemType or a message class; none gives the folder's kind.</summary>
		public dynamic Add(object Type = null)
		{
			var messageClass = Type as string;
			var type = Type == null || Type is System.Reflection.Missing ? _folder.DefaultItemType
				: messageClass != null ? ItemBase.ItemTypeOf(messageClass) : (OlItemType)Convert.ToInt32(Type);
			return ItemBase.Create(type, messageClass, _folder);
		}

		public Items Restrict(string Filter) => new ItemsClass(_folder, List.Where(i => ItemFilter.Matches(i, Filter)).ToList());
		public IEnumerator GetEnumerator() => List.GetEnumerator();

		private List<ItemBase> List => _fixed ?? _folder.ItemList.Snapshot();
	}

	internal static class ItemFilter
	{
		private static readonly Regex Term = new Regex(@"^\s*(?:\[(?<field>[^\]]+)\]|""(?<field>[^""]+)"")\s*(?<op><>|<=|>=|=|<|>)\s*(?<value>.*?)\s*$");
		private static readonly Regex NamedProperty = new Regex(@"/string/\{[^}]+\}/(?<name>[^/]+)/0x[0-9a-f]+$", RegexOptions.IgnoreCase);

		public static bool Matches(object item, string filter)
			=> Regex.Split(filter, @"\s+OR\s+", RegexOptions.IgnoreCase)
				.Any(group => Regex.Split(group, @"\s+AND\s+", RegexOptions.IgnoreCase).All(term => Test(item, term)));

		/// <summary>A user property by name (or by its DASL name), else the item's own property.</summary>
		public static bool Value(object item, string field, out object value)
		{
			var named = NamedProperty.Match(field);
			if (named.Success) field = named.Groups["name"].Value;
			var user = (item as ItemBase)?.UserProperties.Find(field);
			if (user != null)
			{
				value = user.Value;
				return true;
			}
			var property = item.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, field, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0);
			value = property?.GetValue(item);
			return property != null;
		}

		private static bool Test(object item, string term)
		{
			var match = Term.Match(term);
			if (!match.Success) throw new COMException($"Cannot parse condition \"{term}\".");
			var op = match.Groups["op"].Value;
			if (!Value(item, match.Groups["field"].Value, out var actual) || actual == null) return false;
			var text = match.Groups["value"].Value;
			if (text.Length > 1 && (text[0] == '\'' || text[0] == '"')) text = text.Substring(1, text.Length - 2).Replace("''", "'");
			var compared = Compare(actual, text);
			switch (op)
			{
				case "=": return compared == 0;
				case "<>": return compared != 0;
				case "<": return compared < 0;
				case "<=": return compared <= 0;
				case ">": return compared > 0;
				default: return compared >= 0;
			}
		}

		private static int Compare(object actual, string text)
		{
			if (actual is DateTime date) return date.CompareTo(DateTime.Parse(text, CultureInfo.CurrentCulture));
			if (actual is bool flag) return flag.CompareTo(text == "1" || text == "-1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase));
			if (actual is Enum || actual is int || actual is double || actual is decimal || actual is long || actual is float)
				return Convert.ToDouble(actual).CompareTo(double.Parse(text, CultureInfo.InvariantCulture));
			return string.Compare(Convert.ToString(actual, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
		}
	}
}
