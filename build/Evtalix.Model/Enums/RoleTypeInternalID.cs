namespace Evtalix.Model.Enums
{
    /// <summary>
    ///  Internal Role Type Id definitions
    /// </summary>
    public enum RoleTypeInternalID
    {
        /// <summary> The role with access to to everything which is not customer specific. </summary>
        Administrator = 1,

        /// <summary>
        /// The role which is the admin of the portfolio.
        /// </summary>
        ProjectManager,

        /// <summary>
        /// The role which has access only to specific customer.
        /// </summary>
        Customer,

        /// <summary>
        /// The role which has access only to own or assigned tasks per view and minimal other functions.
        /// </summary>
        LimitedAccess,

        /// <summary>
        ///  Can see everything but can't modify anything (read-only)
        /// </summary>
        Supervisor
    }
}
