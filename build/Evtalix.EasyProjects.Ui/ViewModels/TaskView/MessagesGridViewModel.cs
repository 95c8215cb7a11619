/*
 * Shows a task's messages as a cached grid tab, posts new messages and deletes the selected one
 * after confirmation. FetchLookupData loads messages through ActivityDetails, reverses their
 * order, maps each to a MessagesRow and attaches the poster's avatar bytes from the account's user
 * list. Adding or removing a message calls the service, invalidates the cache keyed on TaskId and
 * reloads the parent's task history. ActivityDetails has no null check on any of these paths, so
 * it must be set before a task id is loaded or a command runs. The tab title shows the row count
 * whenever the data collection changes.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Ui.ViewModels.TaskView;
using Evtalix.TimeTracker.Ui.ViewModels;
using Caliburn.Micro;
using Task = System.Threading.Tasks.Task;
using Message = Evtalix.Model.Message;

#endregion

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView;

public class MessagesGridViewModel : CachedGridViewModel<MessagesRow>, INotifyPanel, ITaskDetailsTabViewModel
{
	#region Properties

	/// <summary>
	/// Null when the parent is not a TaskDetailsViewModel, so callers use ?. and skip the history
	/// reload in that case.
	/// </summary>
	public TaskDetailsViewModel TaskDetailsViewModel => this.Parent as TaskDetailsViewModel;

	private string displayName = EpUiResx.MessagesGridViewModel_DisplayName;
    public ICommand AddMessageCommand
	{
		get => addMessageCommand;
		set
		{
			if (Equals(addMessageCommand, value))
				return;

			addMessageCommand = value;
			OnPropertyChanged(() => AddMessageCommand);
        }
    }
    public ICommand RemoveMessageCommand
	{
		get => removeMessageCommand;
		set
		{
			if (Equals(removeMessageCommand, value))
				return;

			removeMessageCommand = value;
			OnPropertyChanged(() => RemoveMessageCommand);
        }
    }
    public BindableCollection<MessagesRow> RemovedAssignees
	{
		get => removedAssignees;
		set
		{
			if (Equals(RemovedAssignees, value))
				return;

			removedAssignees = value;
			OnPropertyChanged(() => RemovedAssignees);
		}
    }
    public MessagesRow SelectedMessage
	{
		get => selectedMessage;
		set
		{
			if (Equals(selectedMessage, value))
				return;

			selectedMessage = value;
			OnPropertyChanged(() => SelectedMessage);
		}
    }
    /// <summary>
    /// IsEnabled and CacheKey are both derived from TaskId, so they are raised here too; a new task
    /// id therefore switches to a different cache entry.
    /// </summary>
    public int? TaskId
    {
	    get => taskId;
	    set
	    {
		    if (TaskId == value)
			    return;

		    taskId = value;
		    OnPropertyChanged(() => IsEnabled);
		    OnPropertyChanged(() => CacheKey);
		    OnPropertyChanged(() => TaskId);
	    }
    }

    public int? ProjectId
    {
	    get => projectId;
	    set
	    {
		    if (ProjectId == value)
			    return;

		    projectId = value;

		    OnPropertyChanged(() => ProjectId);
	    }
    }

    public int TabOrder => 40;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this means a non-empty task id and either product.
    /// </summary>
    public override bool IsEnabled =>
		!TaskId.IsEmptyOrNullId() && ProductInfo.Current.IsEp || !TaskId.IsEmptyOrNullId() && ProductInfo.Current.IsJira;

    public ActivityDetails ActivityDetails
	{
		get => activityDetails;
		set
		{
			if (Equals(activityDetails, value))
				return;

			activityDetails = value;
			OnPropertyChanged(() => ActivityDetails);
		}
	}

    public ConnectionMetadata Metadata
	{
		get => metadata;
		set
		{
			if (Equals(metadata, value))
				return;

			metadata = value;
			OnPropertyChanged(() => Metadata);
		}
	}

    /// <summary>
    /// Raising CanAddMessage lets the add command's can-execute state follow the typed text.
    /// </summary>
    public string MessageText
	{
		get => messageText;
		set
		{
			if (string.Equals(messageText, value, StringComparison.Ordinal))
				return;

			messageText = value;
			OnPropertyChanged(() => CanAddMessage);
			OnPropertyChanged(() => MessageText);
		}
	}

    public override string DisplayName
    {
	    get => displayName;
	    set
	    {
		    if (string.Equals(displayName, value, StringComparison.Ordinal))
			    return;

		    displayName = value;
		    OnPropertyChanged(() => DisplayName);
	    }
    }

    /// <summary>
    /// TaskId 42 gives "Task_42_Messages"; a null TaskId gives "Task__Messages".
    /// </summary>
    protected override string CacheKey => string.Format("Task_{0}_Messages", TaskId);

    #endregion

    #region Constructors and destructor

    public MessagesGridViewModel()
	{
	}

	#endregion

	#region Methods

	/// <summary>
	/// Design-time sample rows: one short message and one long one.
	/// </summary>
	protected override void InitOnDesign()
	{
		base.InitOnDesign();

		Data.Add(new MessagesRow
		{
			MessageText = "message",
			PostDate = DateTime.Now,
			UserName = "user",
		});
		Data.Add(new MessagesRow
		{
			MessageText =
				"Lorem ipsum dolor sit amet, consectetur adipiscing elit. Pellentesque suscipit leo ut feugiat lobortis. In a facilisis metus. Suspendisse at consectetur diam. Donec accumsan, purus nec pharetra vehicula, sem nisi euismod urna, eu pretium felis libero vitae magna. Maecenas in tempus risus. Aenean vitae libero at mi feugiat tincidunt.",
			PostDate = DateTime.Now,
			UserName = "user",
		});
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		AddMessageCommand = new DelegateAsyncCommand(AddMessage, () => CanAddMessage, true);
		RemoveMessageCommand = new DelegateCommand(RemoveMessage, () => SelectedMessage != null);
		// Only edits the user makes count as changes; text set while IsDataBinding is true does
		// not mark the tab dirty.
		this.IfChanged(p => p.MessageText)
			.If(x => !IsDataBinding)
			.Do(() => IsDataChanged = true);
	}

	protected override void OnModelBinded()
	{
		// Clears any draft left from the previously bound task.
		MessageText = string.Empty;
		base.OnModelBinded();
	}

	protected override void OnDataChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
	{
		// The title is rebuilt from the base text on each change. The custom format " (0)" turns 3
		// rows into " (3)" and 12 rows into " (12)". An empty grid keeps the plain title.
		DisplayName = EpUiResx.MessagesGridViewModel_DisplayName;
		if (Data != null && Data.Count > 0)
			DisplayName += Data.Count.ToString(" (0)");
	}

	protected override async Task<IList<MessagesRow>> FetchLookupData()
	{
		// Without a task id, an empty collection is returned and ActivityDetails is not touched.
		if (TaskId.IsNotEmptyOrNullId())
		{
			var data = await ActivityDetails.Messages.All.Invoke();
			var rows = data.Reverse().Select(MapRow).ToList();

			var users = await Ui.AccountInfo.GetUsers.Invoke();
			foreach (var row in rows)
			{
				// Ids are compared after ToId conversion. A row with no matching user, or a user
				// without an avatar, keeps a null UserImage.
				var user = users.FirstOrDefault(x => x.Id.ToId() == row.UserId);

				if (user?.Avatar is not null)
					row.UserImage = await user?.Avatar;
            }

            return rows.ToBindableList();
		}

		return new BindableCollection<MessagesRow>();
    }

    /// <summary>
    /// Posts any unsent draft after the base submit has finished.
    /// </summary>
    protected override async Task OnSubmitModelAsync()
    {
	    await base.OnSubmitModelAsync();
		if (!MessageText.IsNullOrEmpty())
			await ActivityDetails.Messages.Post.Invoke(new Message
			{
				MessageText = MessageText,
			});
	}

	public async Task AddMessage()
	{
		// The text is copied and the box cleared before posting. This makes CanAddMessage false
		// while the post is pending, which blocks a second click.
		var messageText = MessageText;
		MessageText = null;

		await ActivityDetails.Messages.Post.Invoke(new Message { MessageText = messageText });
		// Clearing MessageText above set IsDataChanged through the IfChanged hook; the draft has
		// now been posted, so the flag is reset.
		IsDataChanged = false;
		// The cache is invalidated first so the refresh reloads the list with the new message.
		await InvalidateCache();
		await RefreshData();
        var taskHistoryViewModel = TaskDetailsViewModel?.TaskHistoryViewModel;
        if (taskHistoryViewModel is not null)
		    await taskHistoryViewModel.ReloadHistory();
    }

    /// <summary>
    /// Text that is only whitespace keeps the add command disabled.
    /// </summary>
    public bool CanAddMessage
    {
	    get => !string.IsNullOrWhiteSpace(MessageText);
    }

    protected MessagesRow MapRow(Message message) =>
        new()
        {
            Id = message.Id,
            MessageText = message.MessageText,
            PostDate = message.PostDate,
            IsNew = message.IsNew,
            UserId = message.UserId,
            UserName = message.UserName,
            TaskId = message.TaskId,
	        ProjectId = message.ProjectId,
        };

    /// <summary>
    /// Because the method is async void, every failure is caught here and passed to Notificator
    /// instead of escaping. The service removal runs before the local removal, so a failed call
    /// leaves the row in the grid.
    /// </summary>
    private async void RemoveMessage()
	{
		try
		{
			var result = WindowManager.ShowDialog(new ConfirmationBoxViewModel
			{
				Title = EpUiResx.ConfirmationBox_DeleteMessage_Title,
				Message = EpUiResx.ConfirmationBox_DeleteMessage_Message
			});
			// ShowDialog returns bool?. Only an explicit true deletes; false or null (dialog
			// closed) skips the deletion but still reloads the history.
			if (result == true)
            {
				await ActivityDetails.Messages.Remove.Invoke(SelectedMessage);
				// The row is removed locally instead of refetching; the cache is then invalidated
				// so a later load does not bring it back.
				Data.Remove(SelectedMessage);
				await InvalidateCache();
            }

			var taskHistoryViewModel = TaskDetailsViewModel?.TaskHistoryViewModel;
			if (taskHistoryViewModel is not null)
				await taskHistoryViewModel.ReloadHistory();
        }
		catch (Exception ex)
		{
			Notificator.AddException(ex);
		}
	}

	#endregion


	#region Fields

	private ICommand addMessageCommand;
	private ICommand removeMessageCommand;
	private BindableCollection<MessagesRow> removedAssignees;
	private MessagesRow selectedMessage;
	private int? taskId;
	private int? projectId;
	private ActivityDetails activityDetails;
	private ConnectionMetadata metadata;
	private string messageText;
	private NotificationsViewModel notificationsViewModel;

	#endregion


	#region INotifyPanel Members

	public NotificationsViewModel NotificationsViewModel
	{
		get => notificationsViewModel;
		set
		{
			if (Equals(notificationsViewModel, value))
				return;

			notificationsViewModel = value;
			OnPropertyChanged(() => NotificationsViewModel);
		}
	}

	#endregion
}
