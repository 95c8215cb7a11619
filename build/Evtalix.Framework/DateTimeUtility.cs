/*
 * Computes start and end instants for named date ranges relative to the local DateTime.Today, plus
 * extension helpers that snap a date to the boundaries of a period. GetDateRangeFrom returns
 * midnight at a period's start and GetDateRangeTo the last whole second of it, both built from the
 * GetFirst and GetLast helpers. Week boundaries follow the current culture's FirstDayOfWeek, so
 * the same date can fall in different weeks on differently configured machines.
 */
using System;
using System.Globalization;

namespace Evtalix.Framework
{
    public static class DateTimeUtility
    {
        /// <summary>
        /// Returns the start of the given date range.
        /// </summary>
        public static DateTime? GetDateRangeFrom(DateRangeType dateRange, DateTime? manualDate)
        {
            // ManualRange passes manualDate through unchanged, even when null, and unrecognised
            // values fall back to today at midnight.
            switch (dateRange)
            {
                case DateRangeType.PreviousYear:
                    return GetFirstDateOfYear(DateTime.Today.AddYears(-1));
                case DateRangeType.PreviousMonth:
                    return GetFirstDateOfMonth(DateTime.Today.AddMonths(-1));
                case DateRangeType.PreviousWeek:
                    // Going back seven days lands inside the previous week, whose first day is
                    // then found; e.g. from a Tuesday in a Monday-first culture the start is the
                    // Monday eight days earlier.
                    return GetFirstDateOfWeek(DateTime.Today.AddDays(-7));
                case DateRangeType.Yesterday:
                    return DateTime.Today.AddDays(-1);
                case DateRangeType.Today:
                    return DateTime.Today;
                case DateRangeType.ThisWeek:
                    return GetFirstDateOfWeek(DateTime.Today);
                case DateRangeType.ThisMonth:
                    return GetFirstDateOfMonth(DateTime.Today);
                case DateRangeType.ThisYear:
                    return GetFirstDateOfYear(DateTime.Today);
                case DateRangeType.ManualRange:
                    return manualDate;
                default:
                    return DateTime.Today;
            }
        }

        /// <summary>
        /// Returns the end of the given date range.
        /// </summary>
        public static DateTime? GetDateRangeTo(DateRangeType dateRange, DateTime? manualDate)
        {
            // Ends are the last whole second of the period, e.g. Today gives 23:59:59 of today,
            // but the default case returns today's midnight, not its end.
            switch (dateRange)
            {
                case DateRangeType.PreviousYear:
                    return GetLastDateOfYear(DateTime.Today.AddYears(-1));
                case DateRangeType.PreviousMonth:
                    return GetLastDateOfMonth(DateTime.Today.AddMonths(-1));
                case DateRangeType.PreviousWeek:
                    return GetLastDateOfWeek(DateTime.Today.AddDays(-7));
                case DateRangeType.Yesterday:
                    return GetLastTimeOfDay(DateTime.Today.AddDays(-1));
                case DateRangeType.Today:
                    return GetLastTimeOfDay(DateTime.Today);
                case DateRangeType.ThisWeek:
                    return GetLastDateOfWeek(DateTime.Today);
                case DateRangeType.ThisMonth:
                    return GetLastDateOfMonth(DateTime.Today);
                case DateRangeType.ThisYear:
                    return GetLastDateOfYear(DateTime.Today);
                case DateRangeType.ManualRange:
                    return manualDate;
                default:
                    return DateTime.Today;
            }
        }

        public static DateTime GetFirstDateOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetFirstDateOfWeek(this DateTime date)
        {
            var day = date.Date;
            // Steps back one day at a time until it reaches the culture's first day of the week,
            // so at most six steps; a date already on that day is returned with only its time
            // dropped.
            while (day.DayOfWeek != DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek)
            {
                day = day.AddDays(-1);
            }
            return day.Date;
        }

        public static DateTime GetFirstDateOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime GetLastDateOfMonth(this DateTime date)
        {
            // Adding a month to the 1st and subtracting one second gives the last day at 23:59:59
            // whatever the month's length, e.g. the 29th for February in a leap year.
            return GetFirstDateOfMonth(date).AddMonths(1).AddSeconds(-1);
        }

        public static DateTime GetLastDateOfWeek(this DateTime date)
        {
            // Starting from the next day means a date on the week's first day still ends its own
            // week: for a Monday in a Monday-first culture the loop reaches the next Monday, and
            // one second earlier is Sunday 23:59:59.
            var day = date.Date.AddDays(1);
            while (day.DayOfWeek != DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek)
            {
                day = day.AddDays(1);
            }
            return day.AddSeconds(-1);
        }

        public static DateTime GetLastDateOfYear(this DateTime date)
        {
            return GetFirstDateOfYear(date).AddYears(1).AddSeconds(-1);
        }

        public static DateTime GetLastTimeOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime RoundToSeconds(this DateTime date)
        {
            // Drops the sub-second part without rounding, e.g. 10:15:30.900 becomes 10:15:30, and
            // the result's Kind is Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
        }
    }
}
