namespace Evtalix.Model.Enums
{
    /// <summary>
    ///   Represents the internal id of the entities custom-fields could be added to.
    /// </summary>
    public enum CustomFieldEntityID
    {
        /// <summary> Project entity. </summary>
        Project = 1,

        /// <summary>   Task entity. </summary>
        Task,

        /// <summary>   Request entity. </summary>
        Request,

        /// <summary>   Issue entity. </summary>
        Issue,

        /// <summary>   Customer entity. </summary>
        Customer,

        /// <summary>   User entity. </summary>
        User,

        /// <summary>   Portfolio entity. </summary>
        Portfolio,

        /// <summary>   Custom Activities entity. </summary>
        AllActivities,
    }
}
