/*
 * A set of per-connection settings: a description format plus a long list of boolean switches,
 * most of them named for whether some task or project feature is supported. Every property follows
 * one pattern: a private backing field, a getter, and a setter that returns early when the value
 * is unchanged and otherwise stores it and calls NotifyOfPropertyChange with the property's own
 * name as a string. All flags default to false, and the format to its enum default, until
 * assigned. No property reads or depends on another.
 */
using Evtalix.Framework;

namespace Evtalix.Services
{
	public class ConnectionMetadata : NotifyObjectBase
    {
        DesctiptionFormat _desctiptionFormat;

        #region Properties

        /// <summary>
        /// The enum is compared with ==, so reassigning the same member does nothing. The string
        /// passed to NotifyOfPropertyChange matches the property name DesctiptionFormat exactly;
        /// renaming one without the other would make that string name a property that no longer
        /// exists.
        /// </summary>
        public DesctiptionFormat DesctiptionFormat
        {
            get { return _desctiptionFormat; }
            set
            {
                if (_desctiptionFormat == value) return;
                _desctiptionFormat = value; NotifyOfPropertyChange("DesctiptionFormat");
            }
        }

        /// <summary>
        /// From here on, each field is declared beside its property rather than at the top of the
        /// class, and each field is read and written only through the property that follows it.
        /// </summary>
        bool _taskHoursLeft;
        public bool TaskHoursLeft
        {
            get { return _taskHoursLeft; }
            set
            {
                if (_taskHoursLeft == value) return;
                _taskHoursLeft = value; NotifyOfPropertyChange("TaskHoursLeft");
            }
        }

        /// <summary>
        /// SubTasksEstimatedHours, like the Task flags around it, is only a stored switch; nothing
        /// here computes hours or durations.
        /// </summary>
        bool _subTasksEstimatedHours;
        public bool SubTasksEstimatedHours
        {
            get { return _subTasksEstimatedHours; }
            set
            {
                if (_subTasksEstimatedHours == value) return;
                _subTasksEstimatedHours = value; NotifyOfPropertyChange("SubTasksEstimatedHours");
            }
        }

        bool _taskDuration;
        public bool TaskDuration
        {
            get { return _taskDuration; }
            set
            {
                if (_taskDuration == value) return;
                _taskDuration = value; NotifyOfPropertyChange("TaskDuration");
            }
        }

        bool _taskActualCompleted;
        public bool TaskActualCompleted
        {
            get { return _taskActualCompleted; }
            set
            {
                if (_taskActualCompleted == value) return;
                _taskActualCompleted = value; NotifyOfPropertyChange("TaskActualCompleted");
            }
        }

        bool _taskActualHours;
        public bool TaskActualHours
        {
            get { return _taskActualHours; }
            set
            {
                if (_taskActualHours == value) return;
                _taskActualHours = value; NotifyOfPropertyChange("TaskActualHours");
            }
        }

        bool _taskAssigneeRole;
        public bool TaskAssigneeRole
        {
            get { return _taskAssigneeRole; }
            set
            {
                if (_taskAssigneeRole == value) return;
                _taskAssigneeRole = value; NotifyOfPropertyChange("TaskAssigneeRole");
            }
        }

        bool _autoPerformerCurrentToProject;
        /// <summary>
        /// The property is named AutoAssigneedCurrentToProject while its field is
        /// _autoPerformerCurrentToProject; the string passed on a change is the property name, not
        /// the field name.
        /// </summary>
        public bool AutoAssigneedCurrentToProject
        {
            get { return _autoPerformerCurrentToProject; }
            set
            {
                if (_autoPerformerCurrentToProject == value) return;
                _autoPerformerCurrentToProject = value; NotifyOfPropertyChange("AutoAssigneedCurrentToProject");
            }
        }

        bool _ignorePerformerCurrentToProject;
        /// <summary>
        /// Likewise, IgnoreCurrentUserToProject is backed by _ignorePerformerCurrentToProject and
        /// sends the property name on a change. Nothing ties it to AutoAssigneedCurrentToProject,
        /// so both can be true at the same time.
        /// </summary>
        public bool IgnoreCurrentUserToProject
        {
            get { return _ignorePerformerCurrentToProject; }
            set
            {
                if (_ignorePerformerCurrentToProject == value) return;
                _ignorePerformerCurrentToProject = value; NotifyOfPropertyChange("IgnoreCurrentUserToProject");
            }
        }

        bool _useProjectGeneratedIdentifier;
        /// <summary>
        /// This is also a plain switch; this class does not generate or hold any identifier itself.
        /// </summary>
        public bool UseProjectGeneratedIdentifier
        {
            get { return _useProjectGeneratedIdentifier; }
            set
            {
                if (_useProjectGeneratedIdentifier == value) return;
                _useProjectGeneratedIdentifier = value; NotifyOfPropertyChange("UseProjectGeneratedIdentifier");
            }
        }

        
        /// <summary>
        /// From here the flags are named with an IsSupported suffix. They only store what a caller
        /// assigns, and this class does not detect support itself.
        /// </summary>
        bool _timeLogsIsSupported;
        public bool TimeLogsIsSupported
        {
            get { return _timeLogsIsSupported; }
            set
            {
                if (_timeLogsIsSupported == value) return;
                _timeLogsIsSupported = value; NotifyOfPropertyChange("TimeLogsIsSupported");
            }
        }

        bool _checklistsIsSupported;
        public bool ChecklistsIsSupported
        {
            get { return _checklistsIsSupported; }
            set
            {
                if (_checklistsIsSupported == value) return;
                _checklistsIsSupported = value; NotifyOfPropertyChange("ChecklistsIsSupported");
            }
        }

        /// <summary>
        /// Seven project-related flags follow: attachments, dates, parent, status, public, inherit
        /// members, and tracker and modules. They are independent, and any combination can be
        /// stored.
        /// </summary>
        bool _projectAttachmentsIsSupported;
        public bool ProjectAttachmentsIsSupported
        {
            get { return _projectAttachmentsIsSupported; }
            set
            {
                if (_projectAttachmentsIsSupported == value) return;
                _projectAttachmentsIsSupported = value; NotifyOfPropertyChange("ProjectAttachmentsIsSupported");
            }
        }

        bool _projectDatesIsSupported;
        public bool ProjectDatesIsSupported
        {
            get { return _projectDatesIsSupported; }
            set
            {
                if (_projectDatesIsSupported == value) return;
                _projectDatesIsSupported = value; NotifyOfPropertyChange("ProjectDatesIsSupported");
            }
        }

        bool _projectParentIsSupported;
        public bool ProjectParentIsSupported
        {
            get { return _projectParentIsSupported; }
            set
            {
                if (_projectParentIsSupported == value) return;
                _projectParentIsSupported = value; NotifyOfPropertyChange("ProjectParentIsSupported");
            }
        }

        bool _projectStatusIsSupported;
        public bool ProjectStatusIsSupported
        {
            get { return _projectStatusIsSupported; }
            set
            {
                if (_projectStatusIsSupported == value) return;
                _projectStatusIsSupported = value; NotifyOfPropertyChange("ProjectStatusIsSupported");
            }
        }

        bool _projectPublicIsSupported;
        public bool ProjectPublicIsSupported
        {
            get { return _projectPublicIsSupported; }
            set
            {
                if (_projectPublicIsSupported == value) return;
                _projectPublicIsSupported = value; NotifyOfPropertyChange("ProjectPublicIsSupported");
            }
        }

        bool _projectInheritMembersIsSupported;
        public bool ProjectInheritMembersIsSupported
        {
            get { return _projectInheritMembersIsSupported; }
            set
            {
                if (_projectInheritMembersIsSupported == value) return;
                _projectInheritMembersIsSupported = value; NotifyOfPropertyChange("ProjectInheritMembersIsSupported");
            }
        }

        bool _projectTrackerAndModulesIsSupported;
        public bool ProjectTrackerAndModulesIsSupported
        {
            get { return _projectTrackerAndModulesIsSupported; }
            set
            {
                if (_projectTrackerAndModulesIsSupported == value) return;
                _projectTrackerAndModulesIsSupported = value; NotifyOfPropertyChange("ProjectTrackerAndModulesIsSupported");
            }
        }

        /// <summary>
        /// Like the rest, this flag defaults to false, so a freshly created instance reports it as
        /// unsupported until it is set.
        /// </summary>
        bool _taskDetailsAsPdfIsSupported;
        public bool TaskDetailsAsPdfIsSupported
        {
            get { return _taskDetailsAsPdfIsSupported; }
            set
            {
                if (_taskDetailsAsPdfIsSupported == value) return;
                _taskDetailsAsPdfIsSupported = value; NotifyOfPropertyChange("TaskDetailsAsPdfIsSupported");
            }
        }

        bool _projectCanChangeOnTaskDetails;
        /// <summary>
        /// ProjectCanChangeOnTaskDetails and ParentCanChangeOnTaskDetails at the end share a naming
        /// shape, but they are separate fields with no link between them.
        /// </summary>
        public bool ProjectCanChangeOnTaskDetails
        {
            get { return _projectCanChangeOnTaskDetails; }
            set
            {
                if (_projectCanChangeOnTaskDetails == value) return;
                _projectCanChangeOnTaskDetails = value; NotifyOfPropertyChange("ProjectCanChangeOnTaskDetails");
            }
        }

        bool _taskVersionsIsSupported;
        public bool TaskVersionsIsSupported
        {
            get { return _taskVersionsIsSupported; }
            set
            {
                if (_taskVersionsIsSupported == value) return;
                _taskVersionsIsSupported = value; NotifyOfPropertyChange("TaskVersionsIsSupported");
            }
        }


        /// <summary>
        /// Setting a flag to the value it already has returns before NotifyOfPropertyChange is
        /// called. A caller copying a full set of values into an existing instance therefore only
        /// triggers calls for the flags that actually differ.
        /// </summary>
        bool _taskBillingSettingsIsSupported;
        public bool TaskBillingSettingsIsSupported
        {
            get { return _taskBillingSettingsIsSupported; }
            set
            {
                if (_taskBillingSettingsIsSupported == value) return;
                _taskBillingSettingsIsSupported = value; NotifyOfPropertyChange("TaskBillingSettingsIsSupported");
            }
        }
        /// <summary>
        /// For example, assigning true here twice calls NotifyOfPropertyChange once, with the
        /// string TaskPrivateFlagIsSupported.
        /// </summary>
        bool _taskPrivateFlagIsSupported;
        public bool TaskPrivateFlagIsSupported
        {
            get { return _taskPrivateFlagIsSupported; }
            set
            {
                if (_taskPrivateFlagIsSupported == value) return;
                _taskPrivateFlagIsSupported = value; NotifyOfPropertyChange("TaskPrivateFlagIsSupported");
            }
        }

        bool _easyCRMSupported;
        /// <summary>
        /// This name breaks the IsSupported suffix pattern but behaves the same; the notification
        /// string is exactly EasyCRMSupported.
        /// </summary>
        public bool EasyCRMSupported
        {
            get { return _easyCRMSupported; }
            set
            {
                if (_easyCRMSupported == value) return;
                _easyCRMSupported = value; NotifyOfPropertyChange("EasyCRMSupported");
            }
        }

        /// <summary>
        /// TimeEntryActivityIsSupported is separate from TimeLogsIsSupported above, and setting one
        /// does not change the other.
        /// </summary>
        bool _timeEntryActivityIsSupported;
        public bool TimeEntryActivityIsSupported
        {
            get { return _timeEntryActivityIsSupported; }
            set
            {
                if (_timeEntryActivityIsSupported == value) return;
                _timeEntryActivityIsSupported = value; NotifyOfPropertyChange("TimeEntryActivityIsSupported");
            }
        }

        /// <summary>
        /// This flag and the next one put Is first instead of using the IsSupported suffix; the
        /// notification string repeats each name as written.
        /// </summary>
        bool _isBillableSupported;
        public bool IsBillableSupported
        {
            get { return _isBillableSupported; }
            set
            {
                if (_isBillableSupported == value) return;
                _isBillableSupported = value; NotifyOfPropertyChange("IsBillableSupported");
            }
        }
        bool _isTemplateTaskTypeSupported;
        public bool IsTemplateTaskTypeSupported
        {
            get { return _isTemplateTaskTypeSupported; }
            set
            {
                if (_isTemplateTaskTypeSupported == value) return;
                _isTemplateTaskTypeSupported = value; NotifyOfPropertyChange("IsTemplateTaskTypeSupported");
            }
        }
        bool _parentCanChangeOnTaskDetails;
        /// <summary>
        /// This is the last flag in the region. A new flag added after it should follow the same
        /// guard, store and notify sequence so that it behaves like the others.
        /// </summary>
        public bool ParentCanChangeOnTaskDetails
        {
            get { return _parentCanChangeOnTaskDetails; }
            set
            {
                if (_parentCanChangeOnTaskDetails == value) return;
                _parentCanChangeOnTaskDetails = value; NotifyOfPropertyChange("ParentCanChangeOnTaskDetails");
            }
        }
        #endregion
    }
    
}
