using System.ComponentModel;
using Evtalix.Framework.Settings;

namespace Evtalix.Services
{
    /// <summary>
    /// What the connections fetch from the service: which projects and tasks count as shown, and
    /// how far back a full resync goes. Read through ISettingsProvider&lt;ServiceSettings&gt;.
    /// </summary>
    public class ServiceSettings
    {
        [DefaultValue(false)]
        public bool IsDisplayCompletedProjects { get; set; }

        /// <summary>
        /// Only projects the user is a member of.
        /// </summary>
        [DefaultValue(false)]
        public bool IsDisplayOnlyMyProjects { get; set; }

        [DefaultValue(false)]
        public bool IsDisplayCompletedTasks { get; set; }

        /// <summary>
        /// Only tasks the user is assigned to or created.
        /// </summary>
        [DefaultValue(false)]
        public bool IsDisplayOnlyAssigneedActivities { get; set; }

        /// <summary>
        /// With completed tasks shown, leaves out those completed more than
        /// DontImportTasksEndedDaysAgo days ago.
        /// </summary>
        [DefaultValue(false)]
        public bool IsDontImportTasksEndedAgo { get; set; }

        [DefaultValue(30)]
        public int DontImportTasksEndedDaysAgo { get; set; }

        /// <summary>
        /// A full resync reads only the last SyncRestrictPeriod.
        /// </summary>
        [DefaultValue(false)]
        public bool IsSyncRestrictPeriodEnabled { get; set; }

        [DefaultValue(SyncRestrictPeriod.Year)]
        public SyncRestrictPeriod SyncRestrictPeriod { get; set; }
    }
}
