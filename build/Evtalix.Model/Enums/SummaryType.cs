namespace Evtalix.Model.Enums
{
    /// <summary>
    /// Summary period types.
    /// </summary>
    public enum SummaryType
    {
        /// <summary>   Daily summary. </summary>
        Daily = 1,

        /// <summary>   Weekly summary. </summary>
        Weekly = 2,

        /// <summary>   Monthly summary. </summary>
        Monthly = 3,

        /// <summary>   Yearly summary. </summary>
        Yearly = 4
    }
}
