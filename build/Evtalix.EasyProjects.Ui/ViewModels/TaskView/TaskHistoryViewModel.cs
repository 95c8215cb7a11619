/*
 * Keeps a task's description text and format, and its history list, for the details screen to
 * bind. The history is read from an ActivityDetails, either the one set here or, when that is
 * null, the one held by the parent TaskDetailsViewModel. It is read each time the model is bound
 * and stored newest first. Every setter raises a change notification only when the value really
 * changes.
 */
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Ui.Code;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    /// <summary>
    /// The task's description with its history (the comments and changes the service keeps),
    /// newest first. The details screen shows it beside its tabs, or as the first tab in compact
    /// view, and hands it the description as it is edited.
    /// </summary>
    public class TaskHistoryViewModel : UiViewModelBase, ITaskDetailsTabViewModel
    {
        /// <summary>
        /// When null, IsEnabled and ReloadHistory fall back to the ActivityDetails of the parent
        /// details screen.
        /// </summary>
        private ActivityDetails _activityDetails;
        private ConnectionMetadata _metadata;
        private int? _taskId;
        private int? _projectId;
        private string _richDescription;
        private TypeOfRichText _type;
        /// <summary>
        /// Null until the first reload that finds a history delegate.
        /// </summary>
        private IList<JournalItem> _history;

        public TaskHistoryViewModel()
        {
        }

        public override string DisplayName => EpUiResx.TaskHistoryViewModel_Title;

        public string RichDescription
        {
            get => _richDescription;
            set
            {
                // An ordinal compare in which two nulls count as equal, so setting the same text
                // raises no notification.
                if (string.Equals(_richDescription, value))
                    return;
                _richDescription = value;
                OnPropertyChanged(() => RichDescription);
            }
        }

        /// <summary>The format of RichDescription.</summary>
        public TypeOfRichText Type
        {
            get => _type;
            set
            {
                if (_type == value)
                    return;
                _type = value;
                OnPropertyChanged(() => Type);
            }
        }

        public IList<JournalItem> History
        {
            get => _history;
            private set
            {
                // Lists are compared by reference, so each new list counts as a change even with
                // the same items.
                if (Equals(_history, value))
                    return;
                _history = value;
                OnPropertyChanged(() => History);
            }
        }

        public ActivityDetails ActivityDetails
        {
            get => _activityDetails;
            set
            {
                if (Equals(_activityDetails, value))
                    return;
                _activityDetails = value;
                OnPropertyChanged(() => ActivityDetails);
            }
        }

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

        public int? TaskId
        {
            get => _taskId;
            set
            {
                // Nullable comparison: null to null is no change, while null to 5 or 5 to null
                // notifies.
                if (_taskId == value)
                    return;
                _taskId = value;
                OnPropertyChanged(() => TaskId);
            }
        }

        public int? ProjectId
        {
            get => _projectId;
            set
            {
                if (_projectId == value)
                    return;
                _projectId = value;
                OnPropertyChanged(() => ProjectId);
            }
        }

        public int TabOrder => (int)TaskDetailsTabsOrder.History;

        /// <summary>
        /// Null when there is no parent or it is another type; every use goes through ?., so it
        /// then gives no details.
        /// </summary>
        private TaskDetailsViewModel Details => Parent as TaskDetailsViewModel;

        /// <summary>Only a loaded task that is saved has a history.</summary>
        public override bool IsEnabled => (ActivityDetails ?? Details?.ActivityDetails)?.IsNew == false;

        protected override Task OnModelBindAsync() => ReloadHistory();

        /// <summary>Reads the history of the task the details screen holds.</summary>
        public async Task ReloadHistory()
        {
            var details = ActivityDetails ?? Details?.ActivityDetails;
            // When nothing can be read, History keeps its previous value rather than being
            // cleared.
            if (details?.History == null)
                return;

            // The sort is stable, so items with the same CreatedOn keep the service's order;
            // ToList makes a new list, so the setter always notifies.
            History = (await details.History()).OrderByDescending(x => x.CreatedOn).ToList();
        }
    }
}
