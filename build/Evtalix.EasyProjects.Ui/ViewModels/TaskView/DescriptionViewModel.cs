/*
 * Backs the description tab of a task-details view and holds the same task context as the
 * custom-fields tab, with each property raising PropertyChanged only on a real change. Unlike that
 * tab, it stores its own Parent. IsEnabled is computed from the parent's IsDisplayDescriptionIntab
 * flag, so assigning a new parent also announces an IsEnabled change and bound views re-query it.
 */
using System;
using System.ComponentModel;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class DescriptionViewModel : UiViewModelBase, ITaskDetailsTabViewModel
    {
        private ActivityDetails activityDetails;
        private ConnectionMetadata metadata;
        private int? taskId;
        private int? projectId;
        /// <summary>
        /// Backing store for the overridden Parent property, which IsEnabled reads through.
        /// </summary>
        private IViewModelBase parent;

        public ActivityDetails ActivityDetails
        {
            get { return activityDetails; }
            set
            {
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
                // The getter returns the field, so this check compares against taskId; two nulls
                // or two equal values skip the update.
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
            // Fixed tab order, lower than the 35 returned by CustomFieldsViewModel.
            get { return 10; }
        }

        public override string DisplayName
        {
            get { return EpUiResx.DescriptionViewModel_Title; }
        }

        public override IViewModelBase Parent
        {
            get { return parent; }
            set
            {
                if (Equals(parent, value))
                {
                    return;
                }
                parent = value;
                // IsEnabled has no setter and depends only on Parent, so this notification is what
                // makes listeners re-evaluate it after a parent swap.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEnabled)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Parent)));
            }
        }

        public override bool IsEnabled
        {
            // A null Parent makes the expression false, so the tab stays disabled until a parent
            // is attached.
            get { return ((TaskDetailsViewModel)Parent)?.IsDisplayDescriptionIntab ?? false; }
        }

        public DescriptionViewModel()
        {
        }
    }
}
