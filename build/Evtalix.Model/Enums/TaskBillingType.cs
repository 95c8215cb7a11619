/*
 * Task billing kinds with Description texts; values are explicit, so declaration order differs
 * from value order.
 */
using System.ComponentModel;

namespace Evtalix.Model.Enums
{
    /// <summary>
    ///  Defines different task billing types.
    /// </summary>
    public enum TaskBillingType
    {
        /// <summary>
        /// Listed first but valued 4, above the other three.
        /// </summary>
        [Description("Project billing settings")]
        ProjectBillingSettings = 4,

        [Description("Not billable")]
        NotBillable = 1,

        [Description("Hourly rate")]
        HourlyRate = 2,

        [Description("Flat fee")]
        FixedCost = 3,

    }
}
