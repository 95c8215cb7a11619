namespace Evtalix.Model.Enums
{
    /// <summary>
    /// User activities can be queried by due date or by user
    /// </summary>
    public enum ActivitiesSelection
    {
        /// <summary>
        /// Select activities due the user in this week / month / etc.
        /// </summary>
        Due = 1,

        /// <summary>
        /// Select activities including tasks created by the user, logged by the user and assigned to the user
        /// </summary>
        For = 2
    }
}
