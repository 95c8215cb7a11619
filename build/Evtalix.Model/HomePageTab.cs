namespace Evtalix.Model
{
    /// <summary>
    /// Constants for the home page tag.
    /// </summary>
    public enum HomePageTab
    {
        /// <summary>
        /// Home page has no tabs...;
        /// </summary>
        Absent = 0,

        /// <summary>
        /// Assigned user defined tasks.
        /// </summary>
        MyWork,

        /// <summary>
        /// Lists assigned tasks that are out of the schedule.
        /// </summary>
        NotQueried,
    }
}
