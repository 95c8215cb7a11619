namespace Evtalix.Framework
{
    /// <summary>
    /// The date ranges DateTimeUtility resolves to a start and an end date.
    /// </summary>
    public enum DateRangeType
    {
        Today,
        Yesterday,
        ThisWeek,
        PreviousWeek,
        ThisMonth,
        PreviousMonth,
        ThisYear,
        PreviousYear,
        ManualRange
    }
}
