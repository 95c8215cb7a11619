namespace Evtalix.Model
{
    /// <summary>
    /// Internal definition of the done button state.
    /// </summary>
    public enum DoneButtonState
    {
        /// <summary>   Completes the Task. </summary>
        IamDone = 1,

        /// <summary>   Starts the Task timing. </summary>
        StartNow,

        /// <summary>   Disabled button because the timer is running already. </summary>
        StartNowDisabled,

        /// <summary>   Resume Task timing. </summary>
        Resume
    }
}
