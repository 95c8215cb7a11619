using System;
using Evtalix.Framework.Ui.Code;

// ReSharper disable InconsistentNaming

namespace Evtalix.Office.Outlook
{
    /// <summary>
    /// Persisted add-in settings that sync, display and scheduling code read and write between
    /// runs.
    /// </summary>
    public interface IAddinSettings
    {
        string Company { get; set; }
        bool IsDownloadAvatar { get; set; }
        bool IsSyncContacts { get; set; }

        /// <summary>
        /// Sync customers (DBClients that have contacts) to contact list is not a good ideea. 
        /// A DBClient can have millions of contacts. So do not enable it unless you know what you are doing.
        /// </summary>
        bool IsSyncCustomers { get; set; }
        /// <summary>
        /// Age limit in days for skipping completed tasks, applied when completed tasks are
        /// imported.
        /// </summary>
        int DoNotImportCompletedTasksOlderThanDays { get; set; }
        bool ImportCompletedProjects { get; set; }
        bool ImportCompletedTasks { get; set; }
        bool IsAutoAssignMe { get; set; }
        bool IsCreateHomePageFolders { get; set; }
        bool IsCreateProjectFolder { get; set; }
        bool IsSyncTasks { get; set; }

        /// <summary>
        /// Works together with IsSyncCalendarByTask, which changes how calendar items are created.
        /// </summary>
        bool IsSyncCalendar { get; set; }

        /// <summary>
        /// Instead of syncing in calendar separately by project, if selected, a calendar item will be created on same date as the task end date
        /// </summary>
        bool IsSyncCalendarByTask { get; set; }

        bool IsSyncInbox { get; set; }
        /// <summary>
        /// Number of days used only when IsDontImportTasksEndedAgo is true.
        /// </summary>
        int DontImportTasksEndedDaysAgo { get; set; }
        bool IsDisplayCompletedProjects { get; set; }
        bool IsDisplayCompletedTasks { get; set; }
        bool IsDisplayOnlyMyProjects { get; set; }

        bool IsDisplayOnlyAssigneedActivities { get; set; }

        /// <summary>
        /// Turns on the DontImportTasksEndedDaysAgo filter; while false that day count has no
        /// effect.
        /// </summary>
        bool IsDontImportTasksEndedAgo { get; set; }
        /// <summary>
        /// Read-only, so it can only be derived from the other settings and never set directly.
        /// </summary>
        bool IsNotConfigured { get; }

        /// <summary>
        /// Save time when last license verfication ran
        /// </summary>
        DateTime LastCheckLicense { get; set; }

        /// <summary>
        /// Save time when last updates where verified (it is a netwrok operation)
        /// </summary>
        DateTime LastCheckUpdates { get; set; }

        /// <summary>
        /// Save time when last successful Inbox sync was performed
        /// </summary>
        DateTime LastSuccessfullInboxSync { get; set; }

        /// <summary>
        /// Save time when last successful Task sync was performed
        /// </summary>
        DateTime LastSuccessfullTaskSync { get; set; }

        /// <summary>
        /// Save time when last successful Calendar by, task sync was performed
        /// </summary>
        DateTime LastSuccessfullCalendarByTaskSync { get; set; }

        /// <summary>
        /// Permits to reset the default creation date for calendar stuff, date where first task was created in Easy Projects, server side)
        /// </summary>
        bool ResetLastSuccessfullCalendarByTaskSync { get; set; }

        /// <summary>
        /// How often run a check for internet connectivity
        /// </summary>
        TimeSpan NetworkCheckEvery { get; }

        /// <summary>
        /// How often run a full sync
        /// </summary>
        TimeSpan QuickSyncEvery { get; set; }

        /// <summary>
        /// True if a full sync is triggered every QuickSyncEvery time intervals, when Outlook is running
        /// </summary>
        bool IsQuickSyncEnabled { get; set; }

        /// <summary>
        /// Persist (all possible) store id's to settings. These store id's will be fetched on next start up
        /// </summary>
        string StoreId { get; set; }

        /// <summary>
        /// Rich text format used when writing content into mailbox items; the allowed values come
        /// from TypeOfRichText.
        /// </summary>
        TypeOfRichText TypeOfRichText { get; set; }

        /// <summary>
        /// Assignment mode kept as a plain int, so any int can be stored here.
        /// </summary>
        int AssignMode { get; set; }

        // Need those fields to know where we've stopped to re-sync messages
        /// <summary>
        /// Id of last sent message, use it to resume
        /// </summary>
        int LastMessageId { get; set; }

        /// <summary>
        /// Date of last sent message, use it to resume
        /// </summary>
        DateTime LastMessagePostDate { get; set; }

        /// <summary>
        /// Theme kept by name as a plain string.
        /// </summary>
        string Theme { get; set; }
    }
}
