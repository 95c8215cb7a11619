namespace Evtalix.Model.Enums
{
    /// <summary>
    ///  Internal Project Status Id
    /// </summary>
    public enum ProjectStatusInternalID
    {
        /// <summary>
        /// Default/initial status definition.
        /// </summary>
        Default,

        /// <summary>
        /// The project is not being actively worked on and no tasks can be added / modified.
        /// </summary>
        Closed
    }
}
