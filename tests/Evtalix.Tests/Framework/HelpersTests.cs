/*
 * Checks three framework helpers: the HTML cleanup, the start and end of each date range, and the
 * listing of enum values. Each row feeds one input and compares the helper's output, or the bounds
 * it returns, with what is expected.
 */
using System;
using System.Globalization;
using System.Linq;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Xunit;

namespace Evtalix.Tests.Framework
{
    /// <summary>The rules of the framework helpers the jobs rest on.</summary>
    public class HelpersTests
    {
        /// <summary>
        /// The rows show the cleanup. &amp;nbsp; becomes a space, and style blocks and comments go
        /// with their contents, including conditional comments that span lines. A span is unwrapped
        /// to its text, and p becomes a br before and after its text. An anchor keeps only href,
        /// written in double quotes. The href holding an entity and a colon is dropped, while a/b:c
        /// is kept. Four br in a row come out as two.
        /// </summary>
        [Theory]
        [InlineData("a&nbsp;b", "a b")]
        [InlineData("<style>p {color:red}</style>text", "text")]
        [InlineData("<!-- note -->text", "text")]
        [InlineData("one<!-- a --> two <!-- b -->three", "one two three")]
        [InlineData("<!--[if gte mso 9]>\nhidden\n<![endif]-->text", "text")]
        [InlineData("<p>one</p>", "<br />one<br />")]
        [InlineData("<span class=\"x\">kept text</span>", "kept text")]
        [InlineData("<a href='http://x.example/' onclick='run()'>link</a>", "<a href=\"http://x.example/\">link</a>")]
        [InlineData("<a href=\"java&#10;script:alert(1)\">link</a>", "<a>link</a>")]
        [InlineData("<a href=\"a/b:c\">link</a>", "<a href=\"a/b:c\">link</a>")]
        [InlineData("a<br><br><br><br>b", "a<br /><br />b")]
        public void CleanupHtmlKeepsOnlySafeMarkup(string html, string expected)
        {
            Assert.Equal(expected, HtmlRemoval.CleanupHtml(html));
        }

        /// <summary>
        /// fromDays and toDays are read only for the day and week rows; the month and year rows
        /// pass zeros.
        /// </summary>
        [Theory]
        [InlineData(DateRangeType.Today, 0, 0)]
        [InlineData(DateRangeType.Yesterday, -1, -1)]
        [InlineData(DateRangeType.ThisWeek, 0, 0)]
        [InlineData(DateRangeType.PreviousWeek, -7, -7)]
        [InlineData(DateRangeType.ThisMonth, 0, 0)]
        [InlineData(DateRangeType.PreviousMonth, 0, 0)]
        [InlineData(DateRangeType.ThisYear, 0, 0)]
        [InlineData(DateRangeType.PreviousYear, 0, 0)]
        public void DateRangesSpanWholeDaysWeeksMonthsAndYears(DateRangeType range, int fromDays, int toDays)
        {
            var today = DateTime.Today;
            var from = DateTimeUtility.GetDateRangeFrom(range, null).Value;
            var to = DateTimeUtility.GetDateRangeTo(range, null).Value;
            // Week bounds depend on the culture's first day of the week, so the test reads that
            // day instead of fixing one.
            var firstDayOfWeek = DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek;

            switch (range)
            {
                case DateRangeType.Today:
                case DateRangeType.Yesterday:
                    Assert.Equal(today.AddDays(fromDays), from);
                    // Every range ends one second before the next one begins: yesterday ends at
                    // today 00:00 minus one second, which is 23:59:59 of yesterday.
                    Assert.Equal(today.AddDays(toDays + 1).AddSeconds(-1), to);
                    break;
                case DateRangeType.ThisWeek:
                case DateRangeType.PreviousWeek:
                    Assert.Equal(firstDayOfWeek, from.DayOfWeek);
                    // A week is pinned only by its start day and by holding the reference day; for
                    // the previous week that day is today minus seven.
                    Assert.InRange(today.AddDays(fromDays), from, from.AddDays(6));
                    Assert.Equal(from.AddDays(7).AddSeconds(-1), to);
                    break;
                case DateRangeType.ThisMonth:
                    Assert.Equal(new DateTime(today.Year, today.Month, 1), from);
                    Assert.Equal(from.AddMonths(1).AddSeconds(-1), to);
                    break;
                case DateRangeType.PreviousMonth:
                    Assert.Equal(new DateTime(today.Year, today.Month, 1).AddMonths(-1), from);
                    Assert.Equal(from.AddMonths(1).AddSeconds(-1), to);
                    break;
                case DateRangeType.ThisYear:
                    Assert.Equal(new DateTime(today.Year, 1, 1), from);
                    Assert.Equal(new DateTime(today.Year, 12, 31, 23, 59, 59), to);
                    break;
                case DateRangeType.PreviousYear:
                    Assert.Equal(new DateTime(today.Year - 1, 1, 1), from);
                    Assert.Equal(new DateTime(today.Year - 1, 12, 31, 23, 59, 59), to);
                    break;
            }
        }

        [Fact]
        public void ManualDateRangeTakesTheGivenDates()
        {
            var date = new DateTime(2020, 2, 29, 13, 0, 0);
            // A manual range gives back the date it is handed, time included, and a null date
            // gives null.
            Assert.Equal(date, DateTimeUtility.GetDateRangeFrom(DateRangeType.ManualRange, date));
            Assert.Null(DateTimeUtility.GetDateRangeTo(DateRangeType.ManualRange, null));
        }

        [Fact]
        public void EnumHelperListsTheConstantsOfAnEnumOnly()
        {
            Assert.Equal(new[] { 0, 1, 2, 3 }, EnumHelper.GetValues<SyncRestrictPeriod>().Select(v => (int)v));
            // ToList makes the sequence run, so a throw that happens only on enumeration is still
            // caught.
            Assert.Throws<ArgumentException>(() => EnumHelper.GetValues(typeof(string)).ToList());
        }
    }
}
