namespace Evtalix.Model.Enums
{
    /// <summary>
    /// The task status internal IDs
    /// </summary>
    public enum TaskStatusInternalID
    {
        /// <summary> The default/initial status </summary>
        Default,
        
        /// <summary>   The closed status which means the task is completed. </summary>   
        Closed,

        /// <summary> The task status defining the work is complete and a decision from the user is needed to either approve or decline
        ///     the task. </summary>
        WaitingForApproval
    }
}
