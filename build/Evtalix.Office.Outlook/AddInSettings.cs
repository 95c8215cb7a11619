/*
 * Holds the add-in's settings as change-notifying properties on NotifyObjectBase. They cover
 * switches for syncing contacts, customers, tasks, queries, calendar and inbox, times of past
 * syncs and checks, store, company and theme strings, two intervals, and a few reset flags and
 * counters. Each setter compares the new value with the stored one and returns early when they are
 * equal. Otherwise it stores the value and calls NotifyOfPropertyChange with the property name.
 * QuickSyncEvery is the only property whose getter changes state: it raises the stored interval to
 * a five-minute floor.
 */
using System;
using System.ComponentModel;
using Evtalix.Framework;

namespace Evtalix.Office.Outlook
{
    public class AddinSettings : NotifyObjectBase
    {
        /// <summary>
        /// Lowest interval QuickSyncEvery will ever return; any smaller stored value, including the
        /// initial TimeSpan.Zero, is raised to this on read.
        /// </summary>
        readonly TimeSpan minQuickSync = TimeSpan.FromMinutes(5);
        /// <summary>
        /// The backing fields start at the CLR defaults (false, null, 0, TimeSpan.Zero). The
        /// [DefaultValue] attributes on the properties are metadata only and do not assign these
        /// fields.
        /// </summary>
        bool isSyncContacts;
        bool isSyncCustomers;
        bool isDownloadAvatar;
        bool isSyncTasks;
        bool isSyncQueries;
        bool isCreateHomePageFolders;
        bool isCreateProjectFolder;
        bool isAutoAssignMe;
        bool isSyncCalendar;
        bool isSyncCalendarByTask;
        bool isSyncCalendarByTaskOnlyAssignedToMe;
        bool isSyncInbox;
        /// <summary>
        /// Each nullable time stays null until its property is first assigned a value.
        /// </summary>
        DateTime? lastSuccessfullTaskSync;
        DateTime? lastSuccessfullInboxSync;
        DateTime? lastCheckLicense;
        DateTime? lastCheckUpdates;
        DateTime? lastSuccessfullQueryTaskSync;
        string storeId;
        TimeSpan networkCheckEvery;
        /// <summary>
        /// Holds the raw value given to the setter; the QuickSyncEvery getter may overwrite it with
        /// minQuickSync.
        /// </summary>
        TimeSpan _quickSyncEvery;
        string company;
        string theme;
        DateTime? lastMessagePostDate;
        string lastMessageId;
        int assignMode;
        bool resetFolderViews;
        int doResyncOnStartupCounter;
        bool resetFolderViews2;
        bool isQuickSyncEnabled;

        /// <summary>
        /// Синхронизировать контакты из таск-трекера сразу
        /// </summary>
        [DefaultValue(true)]
        public bool IsSyncContacts
        {
            get => isSyncContacts;
            set
            {
                // The guard means assigning the current value again raises no notification; only a
                // real change reaches NotifyOfPropertyChange.
                if (isSyncContacts == value) return;
                isSyncContacts = value;
                // The name is a string literal, so renaming the property without updating this
                // text would keep notifying under the old name.
                NotifyOfPropertyChange("IsSyncContacts");
            }
        }

        /// <summary>
        /// Синхронизировать контакты из Outlook в таск-трекер
        /// </summary>
        [DefaultValue(true)]
        public bool IsSyncCustomers
        {
            get => isSyncCustomers;
            set
            {
                // Same guard-store-notify pattern as IsSyncContacts; every bool property below
                // works this way.
                if (isSyncCustomers == value) return;
                isSyncCustomers = value;
                NotifyOfPropertyChange("IsSyncCustomers");
            }
        }

        [DefaultValue(true)]
        public bool IsDownloadAvatar
        {
            get => isDownloadAvatar;
            set
            {
                if (isDownloadAvatar == value) return;
                isDownloadAvatar = value;
                NotifyOfPropertyChange("IsDownloadAvatar");
            }
        }

        [DefaultValue(true)]
        public bool IsSyncTasks
        {
            get => isSyncTasks;
            set
            {
                if (isSyncTasks == value) return;
                isSyncTasks = value;
                NotifyOfPropertyChange("IsSyncTasks");
            }
        }

        /// <summary>
        /// Синхронизировать работы из таск-трекера в папки запросов Outlook
        /// </summary>
        [DefaultValue(false)]
        public bool IsSyncQueries
        {
            get => isSyncQueries;
            set
            {
                if (isSyncQueries == value) return;
                isSyncQueries = value;
                NotifyOfPropertyChange("IsSyncQueries");
            }
        }

        /// <summary>
        /// Создавать стартовую страницу по работе в почтовом ящике
        /// </summary>
        [DefaultValue(true)]
        public bool IsCreateHomePageFolders
        {
            get => isCreateHomePageFolders;
            set
            {
                if (isCreateHomePageFolders == value) return;
                isCreateHomePageFolders = value;
                NotifyOfPropertyChange("IsCreateHomePageFolders");
            }
        }

        /// <summary>
        /// Создавать папку проекта
        /// </summary>
        [DefaultValue(true)]
        public bool IsCreateProjectFolder
        {
            get => isCreateProjectFolder;
            set
            {
                if (isCreateProjectFolder == value) return;
                isCreateProjectFolder = value;
                NotifyOfPropertyChange("IsCreateProjectFolder");
            }
        }

        [DefaultValue(true)]
        public bool IsAutoAssignMe
        {
            get => isAutoAssignMe;
            set
            {
                if (isAutoAssignMe == value) return;
                isAutoAssignMe = value;
                NotifyOfPropertyChange("IsAutoAssignMe");
            }
        }

        [DefaultValue(true)]
        public bool IsSyncCalendar
        {
            get => isSyncCalendar;
            set
            {
                if (isSyncCalendar == value) return;
                isSyncCalendar = value;
                NotifyOfPropertyChange("IsSyncCalendar");
            }
        }

        [DefaultValue(true)]
        public bool IsSyncCalendarByTask
        {
            get => isSyncCalendarByTask;
            set
            {
                if (isSyncCalendarByTask == value) return;
                isSyncCalendarByTask = value;
                NotifyOfPropertyChange("IsSyncCalendarByTask");
            }
        }

        [DefaultValue(true)]
        public bool IsSyncCalendarByTaskOnlyAssignedToMe
        {
            get => isSyncCalendarByTaskOnlyAssignedToMe;
            set
            {
                if (isSyncCalendarByTaskOnlyAssignedToMe == value) return;
                isSyncCalendarByTaskOnlyAssignedToMe = value;
                NotifyOfPropertyChange("IsSyncCalendarByTaskOnlyAssignedToMe");
            }
        }

        [DefaultValue(true)]
        public bool IsSyncInbox
        {
            get => isSyncInbox;
            set
            {
                if (isSyncInbox == value) return;
                isSyncInbox = value;
                NotifyOfPropertyChange("IsSyncInbox");
            }
        }

        /// <summary>
        /// Nullable time properties compare with object.Equals on boxed values: two nulls are
        /// equal, null and a date are not.
        /// </summary>
        public DateTime? LastSuccessfullTaskSync
        {
            get => lastSuccessfullTaskSync;
            set
            {
                // The comparison reads through the property getter, which returns the field
                // unchanged, so it matches a direct field check. DateTime equality compares ticks,
                // so the same instant with a different Kind counts as equal and raises no
                // notification.
                if (Equals(LastSuccessfullTaskSync, value))
                    return;
                lastSuccessfullTaskSync = value;
                NotifyOfPropertyChange("LastSuccessfullTaskSync");
            }
        }

        public DateTime? LastSuccessfullInboxSync
        {
            get => lastSuccessfullInboxSync;
            set
            {
                if (Equals(LastSuccessfullInboxSync, value))
                    return;
                lastSuccessfullInboxSync = value;
                NotifyOfPropertyChange("LastSuccessfullInboxSync");
            }
        }

        public DateTime? LastCheckLicense
        {
            get => lastCheckLicense;
            set
            {
                if (Equals(LastCheckLicense, value))
                    return;
                lastCheckLicense = value;
                NotifyOfPropertyChange("LastCheckLicense");
            }
        }

        public DateTime? LastCheckUpdates
        {
            get => lastCheckUpdates;
            set
            {
                if (Equals(LastCheckUpdates, value))
                    return;
                lastCheckUpdates = value;
                NotifyOfPropertyChange("LastCheckUpdates");
            }
        }

        public DateTime? LastSuccessfullQueryTaskSync
        {
            get => lastSuccessfullQueryTaskSync;
            set
            {
                if (Equals(LastSuccessfullQueryTaskSync, value))
                    return;
                lastSuccessfullQueryTaskSync = value;
                NotifyOfPropertyChange("LastSuccessfullQueryTaskSync");
            }
        }

        public string StoreId
        {
            get => storeId;
            set
            {
                // Ordinal comparison makes any case or character difference a change ("abc" to
                // "ABC" notifies), while two nulls count as equal.
                if (string.Equals(storeId, value, StringComparison.Ordinal))
                    return;
                storeId = value;
                NotifyOfPropertyChange("StoreId");
            }
        }

        public TimeSpan NetworkCheckEvery
        {
            get => networkCheckEvery;
            set
            {
                // TimeSpan.Equals compares tick counts, so only a different duration triggers a
                // notification.
                if (TimeSpan.Equals(networkCheckEvery, value))
                    return;
                networkCheckEvery = value;
                NotifyOfPropertyChange("NetworkCheckEvery");
            }
        }

        public TimeSpan QuickSyncEvery
        {
            get
            {
                // Example: with the field at 2 minutes, this read returns 5 minutes and writes 5
                // minutes back without calling NotifyOfPropertyChange.
                if (_quickSyncEvery < minQuickSync)
                    _quickSyncEvery = minQuickSync;
                return _quickSyncEvery;
            }
            set
            {
                // The setter compares against the raw field, not the clamped value. Setting 2
                // minutes stores 2 and notifies. After a read raises the field to 5, setting 2
                // again differs and notifies again.
                if (TimeSpan.Equals(_quickSyncEvery, value))
                    return;
                // Values below the floor are stored as given; clamping happens only in the getter.
                _quickSyncEvery = value;
                NotifyOfPropertyChange("QuickSyncEvery");
            }
        }

        public string Company
        {
            get => company;
            set
            {
                if (string.Equals(company, value, StringComparison.Ordinal))
                    return;
                company = value;
                NotifyOfPropertyChange("Company");
            }
        }

        public string Theme
        {
            get => theme;
            set
            {
                if (string.Equals(theme, value, StringComparison.Ordinal))
                    return;
                theme = value;
                NotifyOfPropertyChange("Theme");
            }
        }

        public DateTime? LastMessagePostDate
        {
            get => lastMessagePostDate;
            set
            {
                // Same nullable comparison as LastSuccessfullTaskSync; null and a date differ, two
                // nulls do not.
                if (Equals(LastMessagePostDate, value))
                    return;
                lastMessagePostDate = value;
                NotifyOfPropertyChange("LastMessagePostDate");
            }
        }

        public string LastMessageId
        {
            get => lastMessageId;
            set
            {
                if (string.Equals(lastMessageId, value, StringComparison.Ordinal))
                    return;
                lastMessageId = value;
                NotifyOfPropertyChange("LastMessageId");
            }
        }

        public int AssignMode
        {
            get => assignMode;
            set
            {
                // Any int is accepted; no range is checked here.
                if (assignMode == value)
                    return;
                assignMode = value;
                NotifyOfPropertyChange("AssignMode");
            }
        }

        [DefaultValue(true)]
        public bool ResetFolderViews
        {
            get => resetFolderViews;
            set
            {
                if (resetFolderViews == value)
                    return;
                resetFolderViews = value;
                NotifyOfPropertyChange("ResetFolderViews");
            }
        }

        /// <summary>
        /// The field itself starts at 0, not the 1 given in the attribute, until a value is
        /// assigned.
        /// </summary>
        [DefaultValue(1)]
        public int DoResyncOnStartupCounter
        {
            get => doResyncOnStartupCounter;
            set
            {
                // Assigning the same count again does nothing; only a changed count notifies.
                if (doResyncOnStartupCounter == value)
                    return;
                doResyncOnStartupCounter = value;
                NotifyOfPropertyChange("DoResyncOnStartupCounter");
            }
        }

        [DefaultValue(true)]
        public bool ResetFolderViews2
        {
            get => resetFolderViews2;
            set
            {
                if (resetFolderViews2 == value)
                    return;
                resetFolderViews2 = value;
                NotifyOfPropertyChange("ResetFolderViews2");
            }
        }

        [DefaultValue(true)]
        public bool IsQuickSyncEnabled
        {
            get => isQuickSyncEnabled;
            set
            {
                // Toggling this flag does not touch QuickSyncEvery; the interval keeps its own
                // stored value.
                if (isQuickSyncEnabled == value)
                    return;
                isQuickSyncEnabled = value;
                NotifyOfPropertyChange("IsQuickSyncEnabled");
            }
        }
    }
}
