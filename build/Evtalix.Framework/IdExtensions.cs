/// <summary>
/// Converts ids between int, int?, long and string forms, where 0, null and the empty string all
/// mean "no id". Safe variants return 0 for missing text and -1 for text that does not parse,
/// nullable ones return null, and strict ones throw.
/// </summary>
public static class IdExtensions
{
	#region int?
	public static int ToId0(this int? id)
	{
		return id ?? 0;
	}

	/// <summary>
	/// "42" gives 42; both "" and "abc" give null, so an unparseable string cannot be told apart
	/// from a missing one.
	/// </summary>
	public static int? ToIdNullable(this string id)
	{
		if (string.IsNullOrEmpty(id))
			return null;

		if (int.TryParse(id, out var value))
			return value;

		return null;
	}

	/// <summary>
	/// Both "0" and "" become null; "00" is returned unchanged.
	/// </summary>
	public static string ToEmptyIdAsNull(this string id)
	{
		if (id.IsEmptyId())
			return null;

		return id;
	}

	public static string ToIdString(this int id) => id.ToString();

	public static string ToIdString(this int? id) => id?.ToString() ?? string.Empty;

	/// <summary>
	/// "" gives 0, "42" gives 42 and "abc" gives -1, so -1 marks a parse failure.
	/// </summary>
	public static long ToIdLongSafe(this string id)
	{
		if (string.IsNullOrEmpty(id))
			return 0;

		if (long.TryParse(id, out var value))
			return value;

		return -1;
	}

	public static int ToIdSafe(this string id)
	{
		if (string.IsNullOrEmpty(id))
			return 0;

		if (int.TryParse(id, out var value))
			return value;

		return -1;
	}

	/// <summary>
	/// int.Parse throws for text that is not numeric or is out of range: "3000000000" overflows
	/// here but is accepted by ToIdLong.
	/// </summary>
	public static int ToIntFromStringId(this string id)
	{
		if (string.IsNullOrEmpty(id))
			throw new System.ArgumentException("Id string is null or empty.");

		return int.Parse(id);
	}

	public static long ToIdLong(this string id)
	{
		if (string.IsNullOrEmpty(id))
			throw new System.ArgumentException("Id string is null or empty.");

		return long.Parse(id);
	}

	/// <summary>
	/// Only the exact text "0" counts as zero; "00" and " " count as ids.
	/// </summary>
	public static bool IsEmptyId(this string str) => string.IsNullOrEmpty(str) || str == "0";

	public static bool IsEmptyId(this int id) => id == 0;

	public static bool IsEmptyId(this long id) => id == 0;

	public static bool IsEmptyOrNullId(this int? id) => id.ToId0() == 0;

	public static bool IsNotEmptyOrNullId(this int? id) => id.IsEmptyOrNullId() == false;

	public static int? ReplaceNullOrEmptyId(this int? id, int? subst = null)
	{
		if (id.IsEmptyOrNullId() == false)
			return id;

		return subst;
	}

	/// <summary>
	/// Unlike IsEmptyId, whitespace also counts as empty here: "  " returns subst.
	/// </summary>
	public static string ReplaceNullOrEmptyId(this string id, string subst = null)
	{
		if (string.IsNullOrWhiteSpace(id) == false && id != "0")
			return id;

		return subst;
	}

	public static bool IsNotEmptyId(this string str) => IsEmptyId(str) == false;
	public static bool IsNotEmptyId(this int id) => IsEmptyId(id) == false;
	#endregion
}
