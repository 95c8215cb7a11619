using Evtalix.Model.Enums;

namespace Evtalix.Model
{
    /// <summary>
    /// The task billing type ids (Activity.BillingType) the connection and the add-in compare
    /// against, by the values of TaskBillingType.
    /// </summary>
    public static class BillingType
    {
        /// <summary>
        /// Billed by the hour; only such a task can be marked billed.
        /// </summary>
        public const int Billable = (int)TaskBillingType.HourlyRate;

        /// <summary>
        /// Not billed; a new activity starts with it.
        /// </summary>
        public const int NoCharge = (int)TaskBillingType.NotBillable;
    }
}
