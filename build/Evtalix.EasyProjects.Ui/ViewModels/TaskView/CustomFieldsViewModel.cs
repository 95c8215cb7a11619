/*
 * Holds the task context for a custom-fields tab in a task-details view: activity details,
 * connection metadata, and nullable task and project ids. Each is a property that raises
 * PropertyChanged only when its value really changes. The title comes from a resource string and
 * the tab order is a fixed constant. Whether the tab is enabled is read live from the parent's
 * ShowCustomFields flag.
 */
using System;
using System.ComponentModel;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class CustomFieldsViewModel : ViewModelBase, ITaskDetailsTabViewModel
    {
        private ActivityDetails activityDetails;
        private ConnectionMetadata metadata;
        private int? taskId;
        private int? projectId;

        public ActivityDetails ActivityDetails
        {
            get { return activityDetails; }
            set
            {
                // Equals(object, object) treats two nulls as equal, so setting null over null
                // raises no notification.
                if (Equals(activityDetails, value))
                {
                    return;
                }
                activityDetails = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ActivityDetails)));
            }
        }

        public ConnectionMetadata Metadata
        {
            get { return metadata; }
            set
            {
                if (Equals(metadata, value))
                {
                    return;
                }
                metadata = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Metadata)));
            }
        }

        public int? TaskId
        {
            get { return taskId; }
            set
            {
                // Nullable.Equals is true when both values are null or both hold the same int, so
                // assigning 5 over 5 does nothing.
                if (Nullable.Equals(TaskId, value))
                {
                    return;
                }
                taskId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TaskId)));
            }
        }

        public int? ProjectId
        {
            get { return projectId; }
            set
            {
                if (Nullable.Equals(ProjectId, value))
                {
                    return;
                }
                projectId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProjectId)));
            }
        }

        public int TabOrder
        {
            get { return 35; }
        }

        public override string DisplayName
        {
            get { return EpUiResx.CustomFieldsViewModel_Title; }
        }

        public override bool IsEnabled
        {
            // With no parent, the null-conditional yields null and ?? turns that into false, so an
            // unattached tab is disabled.
            get { return ((TaskDetailsViewModel)Parent)?.ShowCustomFields ?? false; }
        }

        public CustomFieldsViewModel()
        {
        }
    }
}
