namespace Evtalix.Model.Enums
{
    /// <summary>
    /// Due date types used in different report types.
    /// </summary>
    public enum DueType
    {
        /// <summary>   Today. </summary>    
        Today = 1,

        /// <summary>   This week. </summary>
        ThisWeek = 2,

        /// <summary>   This month. </summary>
        ThisMonth = 3,

        /// <summary>   This year. </summary>
        ThisYear = 4,

        /// <summary>   Next week. </summary>
        NextWeek = 5,

        /// <summary>   Next month. </summary>
        NextMonth = 6,
    }
}
