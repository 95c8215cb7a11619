/*
 * Collects what the user interface draws from the data layer: the current account, connection
 * metadata, loaders for activity and project details, and the inline-edit, CrmData, QbData,
 * DesktopAppData and cache objects. Each property setter ignores an equal value and otherwise
 * raises NotifyOfPropertyChange, so bound views refresh when a loader or sub-object is swapped.
 * One reopen callback is held in a public field instead and sends no notification.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    public class UiData : NotifyObjectBase
    {
        AccountInfo _accountInfo;

        /// <summary>
        /// This is a public field rather than a property, so assigning it bypasses any equality
        /// guard and raises no change notification. Bound views will not see a new value.
        /// </summary>
        public Func<ProjectNames, System.Threading.Tasks.Task> ReOpenClosedProject;

        Evtalix.Services.ConnectionMetadata _metadata;
        Func<string, Task<ActivityDetails>> _getActivityDetails;
        Func<string, Task<ProjectDetails>> _getProjectDetails;
        Func<Task<ActivityDetails>> _loadDefaultNewActivity;
        Func<Task<ProjectDetails>> _loadDefaultNewProject;
        InlineEditData _inlineEditData;
        CrmData _crmData;
        QbData _qbData;
        DesktopAppData _desktopAppData;
        CacheData _cacheData;

        public AccountInfo AccountInfo
        {
            get => _accountInfo;
            set
            {
                if (Equals(_accountInfo, value)) return;
                _accountInfo = value;
                NotifyOfPropertyChange(nameof(AccountInfo));
            }
        }

        public Evtalix.Services.ConnectionMetadata Metadata
        {
            get => _metadata;
            set
            {
                if (Equals(_metadata, value)) return;
                _metadata = value;
                NotifyOfPropertyChange(nameof(Metadata));
            }
        }

        /// <summary>
        /// Takes a string key and resolves to a full ActivityDetails. The loader is supplied by
        /// other code, and calling it while it is unset throws NullReferenceException.
        /// </summary>
        public Func<string, Task<ActivityDetails>> GetActivityDetails
        {
            get => _getActivityDetails;
            set
            {
                if (Equals(GetActivityDetails, value)) return;
                _getActivityDetails = value;
                NotifyOfPropertyChange(nameof(GetActivityDetails));
            }
        }

        public Func<string, Task<ProjectDetails>> GetProjectDetails
        {
            get => _getProjectDetails;
            set
            {
                if (Equals(GetProjectDetails, value)) return;
                _getProjectDetails = value;
                NotifyOfPropertyChange(nameof(GetProjectDetails));
            }
        }

        /// <summary>
        /// These are parameterless counterparts of the two keyed loaders; they produce
        /// ActivityDetails or ProjectDetails without any key.
        /// </summary>
        public Func<Task<ActivityDetails>> LoadDefaultNewActivity
        {
            get => _loadDefaultNewActivity;
            set
            {
                if (Equals(LoadDefaultNewActivity, value)) return;
                _loadDefaultNewActivity = value;
                NotifyOfPropertyChange(nameof(LoadDefaultNewActivity));
            }
        }

        public Func<Task<ProjectDetails>> LoadDefaultNewProject
        {
            get => _loadDefaultNewProject;
            set
            {
                if (Equals(LoadDefaultNewProject, value)) return;
                _loadDefaultNewProject = value;
                NotifyOfPropertyChange(nameof(LoadDefaultNewProject));
            }
        }

        /// <summary>
        /// Sub-objects are compared with Equals and swapped whole. Replacing one notifies under its
        /// property name, but changes inside the current instance do not pass through this setter.
        /// </summary>
        public InlineEditData InlineEditData
        {
            get => _inlineEditData;
            set
            {
                if (Equals(_inlineEditData, value)) return;
                _inlineEditData = value;
                NotifyOfPropertyChange(nameof(InlineEditData));
            }
        }

        public CrmData CrmData
        {
            get => _crmData;
            set
            {
                if (Equals(_crmData, value)) return;
                _crmData = value;
                NotifyOfPropertyChange(nameof(CrmData));
            }
        }

        public QbData QbData
        {
            get => _qbData;
            set
            {
                if (Equals(_qbData, value)) return;
                _qbData = value;
                NotifyOfPropertyChange(nameof(QbData));
            }
        }

        public DesktopAppData DesktopAppData
        {
            get => _desktopAppData;
            set
            {
                if (Equals(_desktopAppData, value)) return;
                _desktopAppData = value;
                NotifyOfPropertyChange(nameof(DesktopAppData));
            }
        }

        /// <summary>
        /// The property is named Cache while its field is _cacheData, so the notification carries
        /// the name Cache, and bindings must use that name.
        /// </summary>
        public CacheData Cache
        {
            get => _cacheData;
            set
            {
                if (Equals(_cacheData, value)) return;
                _cacheData = value;
                NotifyOfPropertyChange(nameof(Cache));
            }
        }
    }
}
