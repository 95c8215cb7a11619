/*
 * Runs a task tab for writing a note on the task's activity, which can be marked private. It hosts
 * a RichTextDescriptionViewModel as its editor, and that editor must be assigned before
 * initialization. The tab conducts the editor along with itself and gives it the same parent. The
 * editor's text drives both CanAddMessage and IsDataChanged. AddMessage posts the text through
 * ActivityDetails.Messages and then refreshes this tab and the task history, while each model bind
 * clears the editor and the private flag.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Input;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services.Ui.ViewModels;
using Caliburn.Micro;
using Task = System.Threading.Tasks.Task;
using Message = Evtalix.Model.Message;

namespace Evtalix.Services.Ui.ViewModels.TaskView
{
    public class EditNoteViewModel : UiViewModelBase, ITaskDetailsTabViewModel, INotifyPanel
    {
        private ICommand _addMessageCommand;
        private int? _taskId;
        private int? _projectId;
        private bool _isPrivateNote;
        private ActivityDetails _activityDetails;
        private ConnectionMetadata _metadata;
        private RichTextDescriptionViewModel _richMessageText;
        private NotificationsViewModel _notificationsViewModel;

        public TaskDetailsViewModel TaskDetailsViewModel => Parent as TaskDetailsViewModel;
        public ICommand AddMessageCommand
        {
            get => _addMessageCommand;
            set
            {
                if (Equals(_addMessageCommand, value)) return;
                _addMessageCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddMessageCommand)));
            }
        }

        public int? TaskId {
            get => _taskId;
            set
            {
                if (Equals(TaskId, value)) return;
                _taskId = value;
                // IsEnabled is computed from TaskId, so it is announced together with it.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEnabled)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TaskId)));
            }
        }

        public int? ProjectId {
            get => _projectId;
            set
            {
                if (Equals(ProjectId, value)) return;
                _projectId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProjectId)));
            }
        }

        public bool IsPrivateNote {
            get => _isPrivateNote;
            set
            {
                if (_isPrivateNote == value) return;
                _isPrivateNote = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPrivateNote)));
            }
        }

        public int TabOrder => 40;

        public override bool IsEnabled => !TaskId.IsEmptyOrNullId();

        public ActivityDetails ActivityDetails {
            get => _activityDetails;
            set
            {
                if (Equals(_activityDetails, value)) return;
                _activityDetails = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ActivityDetails)));
            }
        }

        public ConnectionMetadata Metadata {
            get => _metadata;
            set
            {
                if (Equals(_metadata, value)) return;
                _metadata = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Metadata)));
            }
        }

        public RichTextDescriptionViewModel RichMessageText {
            get => _richMessageText;
            set
            {
                if (Equals(_richMessageText, value)) return;
                _richMessageText = value;
                // CanAddMessage reads the editor's Description, so replacing the editor can change
                // its value.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanAddMessage)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RichMessageText)));
            }
        }

        public override string DisplayName => EpUiResx.EditNoteViewModel_Title;
        
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The command's availability follows CanAddMessage, which is re-announced below
            // whenever the editor text changes.
            AddMessageCommand = new DelegateAsyncCommand(AddMessage, () => CanAddMessage, true);

            // Ties the editor's activation to this tab. Its parent is set to this tab's parent so
            // that the editor's own OnInitialize can find the task's attachments grid.
            RichMessageText.ConductWith(this);
            RichMessageText.Parent = Parent;

            // Empty text means nothing is waiting to be saved. For example, typing "a" sets
            // IsDataChanged to true, and clearing the box back to null or "" sets it to false.
            RichMessageText.IfChanged(x => x.Description).Do(() =>
            {
                NotifyOfPropertyChange(nameof(CanAddMessage));
                IsDataChanged = !string.IsNullOrEmpty(RichMessageText.Description);
            });
        }

        protected override void OnModelBind()
        {
            base.OnModelBind();

            // A newly bound task starts with an empty note that is not private.
            RichMessageText.Description = null;
            IsPrivateNote = false;
        }

        public async Task AddMessage()
        {
            // The text and the flag are captured, and the editor is cleared, before the first
            // await. The box therefore empties at once, and CanAddMessage is false while the post
            // runs.
            var text = RichMessageText.Description;
            RichMessageText.Description = null;
            var isPrivateNote = IsPrivateNote;

            await ActivityDetails.Messages.Post(new Message { MessageText = text, IsPrivateNote = isPrivateNote });

            // After the post, the tab reloads its data. When the parent is a task details view
            // with a history tab, that history is reloaded as well, so the new note shows there.
            await RefreshData();

            var history = TaskDetailsViewModel?.TaskHistoryViewModel;
            if (history != null)
            {
                await history.ReloadHistory();
            }

            // Marks the tab as holding no unsaved note once the post and the reloads have
            // finished.
            IsDataChanged = false;
        }

        public bool CanAddMessage => !string.IsNullOrWhiteSpace(RichMessageText.Description);


        public NotificationsViewModel NotificationsViewModel {
            get => _notificationsViewModel;
            set
            {
                if (Equals(_notificationsViewModel, value)) return;
                _notificationsViewModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NotificationsViewModel)));
            }
        }
    }
}
