/*
 * Converts identifiers between int and string forms; when parsing text, 0 and -1 are not accepted
 * as real ids.
 */
using System.Runtime.CompilerServices;

namespace Evtalix.Services
{
	public static class IdExtensions
	{
		public static int ToId(this int id)
		{
			return id;
		}

		public static int ToIdNullable(this int? id)
		{
			return id.GetValueOrDefault();
		}

		public static string ToStringId(this int id)
		{
			return id.ToString();
		}

		public static string ToStringId(this int? id)
		{
			return id?.ToString() ?? string.Empty;
		}

		public static int ToId(this string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return 0;
			}

			// Empty text gives 0, while text that fails to parse or parses to 0 or -1 gives -1:
			// "42" gives 42, "abc" gives -1 and "0" gives -1.
			var nullableId = id.ToNullableId();
			return nullableId ?? -1;
		}

		public static int? ToNullableId(this string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			if (int.TryParse(id, out var intId))
			{
				// A parsed 0 or -1 becomes null, the same as unparseable text.
				return intId != 0 && intId != -1 ? (int?)intId : null;
			}

			return null;
		}
	}
}
