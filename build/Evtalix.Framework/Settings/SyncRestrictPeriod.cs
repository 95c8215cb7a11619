/*
 * Period choices that limit synchronization, each labelled by a resource key.
 */
using Evtalix.Framework.Settings.Meta;

namespace Evtalix.Framework.Settings
{
    public enum SyncRestrictPeriod
    {
        /// <summary>
        /// Listed longest first, so the underlying integer values grow as the period shrinks.
        /// </summary>
        [EnumDisplayName(DisplayNameResourceKey = "AddinSettings_SyncRestrictPeriod_Year")]
        Year,
        [EnumDisplayName(DisplayNameResourceKey = "AddinSettings_SyncRestrictPeriod_SixMonths")]
        SixMonths,
        [EnumDisplayName(DisplayNameResourceKey = "AddinSettings_SyncRestrictPeriod_ThreeMonths")]
        ThreeMonths,
        [EnumDisplayName(DisplayNameResourceKey = "AddinSettings_SyncRestrictPeriod_OneMonth")]
        OneMonth
    }
}
