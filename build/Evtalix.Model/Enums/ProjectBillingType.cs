namespace Evtalix.Model.Enums
{
    /// <summary>
    /// Defines different project billing types.
    /// </summary>
    public enum ProjectBillingType
    {
        /// <summary>   The hourly rate based on resource (also known as billing rules. </summary>
        ResourceHourlyRate = 1,

        /// <summary>   The hourly rate based on customer. </summary>
        CustomerHourlyRate = 2,

        /// <summary>   Task rate>. </summary>
        TaskRate = 3,

        /// <summary>   Hourly rate based on project. </summary>
        ProjectHourlyRate = 4,

        /// <summary>   Fixed cost based on project. </summary>
        ProjectFixedCost = 5
    }
}
