/*
 * Holds the activity details, connection metadata, task id and project id for one tab in the task
 * details. Each setter stores the new value and raises a property-change notification only when it
 * differs from the stored one. The tab title comes from a resource string, and the tab order is a
 * constant.
 */
using Evtalix.Model;
using Evtalix.Services;
using Caliburn.Micro;
using System.Net.Http;
using System.Security.Policy;
using NLog;
using Evtalix.Framework;
using Evtalix.Resrces;
using Evtalix.Framework.Ui;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class AdditionalFieldsViewModel : ViewModelBase, ITaskDetailsTabViewModel
    {
        public ActivityDetails ActivityDetails
        {
            get => _activityDetails;
            set
            {
                // Static object.Equals treats two nulls as equal and otherwise uses the stored
                // object's Equals. Assigning an equal object therefore raises no notification.
                if (Equals(_activityDetails, value))
                    return;

                _activityDetails = value;
                OnPropertyChanged(() => ActivityDetails);
            }
        }
        ActivityDetails _activityDetails;

        public ConnectionMetadata Metadata
        {
            get => _metadata;
            set
            {
                if (Equals(_metadata, value))
                    return;

                _metadata = value;
                OnPropertyChanged(() => Metadata);
            }
        }
        ConnectionMetadata _metadata;

        public int? TaskId
        {
            get => _taskId;
            set
            {
                // Lifted == on int? treats null as equal to null and never equal to a number.
                // Setting or clearing an id notifies only on a real change.
                if (TaskId == value)
                    return;

                _taskId = value;
                OnPropertyChanged(() => TaskId);
            }
        }
        int? _taskId;

        public int? ProjectId
        {
            get => _projectId;
            set
            {
                if (ProjectId == value)
                    return;

                _projectId = value;
                OnPropertyChanged(() => ProjectId);
            }
        }
        int? _projectId;

        /// <summary>
        /// The same constant for every instance, read through ITaskDetailsTabViewModel.
        /// </summary>
        public int TabOrder => 30;

        public override string DisplayName => EpUiResx.AdditionalFieldsViewModel_Title;
    }
}
