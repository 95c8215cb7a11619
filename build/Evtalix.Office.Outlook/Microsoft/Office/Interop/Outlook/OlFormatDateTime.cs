/*
 * Declares Outlook's date and time display formats as a local enum for passing to Outlook calls.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// TypeIdentifier lets the runtime treat this enum as equivalent to any other type with the
	/// same GUID and name.
	/// </summary>
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlFormatDateTime")]
	public enum OlFormatDateTime
	{
		olFormatDateTimeLongDayDateTime = 1,
		olFormatDateTimeShortDateTime = 2,
		olFormatDateTimeShortDayDateTime = 3,
		olFormatDateTimeShortDayMonthDateTime = 4,
		OlFormatDateTimeLongDayDate = 5,
		olFormatDateTimeLongDate = 6,
		olFormatDateTimeLongDateReversed = 7,
		olFormatDateTimeShortDate = 8,
		olFormatDateTimeShortDateNumOnly = 9,
		olFormatDateTimeShortDayMonth = 10,
		olFormatDateTimeShortMonthYear = 11,
		olFormatDateTimeShortMonthYearNumOnly = 12,
		olFormatDateTimeShortDayDate = 13,
		/// <summary>
		/// No member has the value 14.
		/// </summary>
		olFormatDateTimeLongTime = 15,
		olFormatDateTimeShortTime = 16,
		olFormatDateTimeBestFit = 17
	}
}
