/*
 * Converts between Outlook's placeholder date for no value and nullable DateTime, and sets a time
 * of day on a date.
 */
using System;

namespace Evtalix.Office.Outlook.Extensions
{
	public static class OutlookDateTimeExtensions
	{
		/// <summary>
		/// Read as null by WrapOutlookDateTime and written for null, MinValue or MaxValue by
		/// ToOutlookDateTime.
		/// </summary>
		private static readonly DateTime EmptyDateTime = new DateTime(4501, 1, 1);

		public static DateTime? WrapOutlookDateTime(this DateTime date)
		{
			if (date.CompareTo(EmptyDateTime) == 0 || date == DateTime.MinValue || date == DateTime.MaxValue)
				return null;

			return date;
		}

		public static DateTime ToOutlookDateTime(this DateTime? date)
		{
			if (date.HasValue && date != DateTime.MinValue && date != DateTime.MaxValue)
				return date.Value;

			return EmptyDateTime;
		}

		public static DateTime WrapTime(this DateTime date, int hour, int minutes)
		{
			return new DateTime(date.Year, date.Month, date.Day, hour, minutes, 0, 0);
		}

		public static DateTime WrapTimeIfEmptyTimePart(this DateTime date, int hour, int minutes)
		{
			// Only an exact midnight gets the new time: 00:00 with 9, 30 becomes 09:30, while
			// 00:00:01 is returned unchanged.
			if (date.TimeOfDay != TimeSpan.Zero)
				return date;

			return new DateTime(date.Year, date.Month, date.Day, hour, minutes, 0, 0);
		}
	}
}
