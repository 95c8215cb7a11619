namespace Evtalix.Model.Enums
{
    /// <summary>
    /// Task notifications can be sent to all project members, only assignees, or assignees + folks on the CC list. 
    /// </summary>
    public enum RecipientType
    {
        /// <summary>   Includes assignees and CC list. </summary>
        AllProjectMembers = 1,

        /// <summary>   Includes assignees only.  </summary>
        AssigneesOnly = 2,
        
        /// <summary>   None of above.  </summary>
        NoneOfAbove = 3,
    }
}
