namespace Evtalix.Model.Enums
{
    /// <summary>
    /// Determines the task dependency type.
    /// </summary>
    public enum TaskDependencyType
    {
        /// <summary>   No dependencies.        </summary>
        None = 0,

        /// <summary>   Task starts when the other starts (depends on it).  </summary>
        StartsWhenStarted = 1,

        /// <summary>   Task starts when other has finished (depends on it). </summary>
        StartsWhenFinished = 2,

        /// <summary> Task finishes when the other starts (depends on it). </summary>
        FinishWhenStarted = 3
    }
}
