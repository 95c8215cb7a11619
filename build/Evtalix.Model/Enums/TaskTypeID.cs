namespace Evtalix.Model.Enums
{
    /// <summary> Internal task type id. </summary>
    public enum TaskTypeID
    {
        /// <summary> Task type entity. </summary>
        Task = 1,
        
        /// <summary> Issue type entity. </summary>
        Issue = 2,
        
        /// <summary> Request type entity. </summary>
        Request = 3
    }
}
