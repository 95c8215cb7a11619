/*
 * Drives the task's assignee grid. Binding loads the task's assignees and the project's members,
 * fills in avatars and e-mails from the account's user list, and splits the members into those
 * still offered for adding and those to auto-assign. The bar commands (add from dialog, assign to
 * me, assign teams, remove) only move rows between Data, AvailableProjectMembers and
 * RemovedAssignees. Nothing reaches the server until OnSubmitModelAsync sends the unsaved rows
 * through Assignees.Add and deletes the stored rows queued in RemovedAssignees. OnDataChanged
 * keeps the tab caption's row count and the assign-to-me flag in step with Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui.ViewModels.Dialogs;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.Resrces;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
	public class MembersGridViewModel: UiGridViewModel<TaskAssigneeRow>, INotifyPanel, IProjectDepended, ITaskDetailsTabViewModel, ITabViewModel
	{
		private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
		private readonly IWindowManager _windowManager;

		private User	_currentUser;
		private ActivityDetails _activityDetails;
		private ConnectionMetadata _metadata;
		private BindableCollection<ProjectMemberRow> _availableProjectMembers;
		private BindableCollection<TeamsRow> _availableTeams;
		private BindableCollection<TaskAssigneeRow> _removedAssignees;
		/// <summary>
		/// Set to the number of assignees loaded for an existing task; while it is zero, binding
		/// collects no auto-assign members.
		/// </summary>
		private int _allEmbeddMembersCount;
		/// <summary>
		/// Backing field of HasCreatorInProjectMembers, which CanAssignToMe returns to enable or
		/// disable the assign-to-me command.
		/// </summary>
		private bool _hasPmManagerRightInProject;
		private BindableCollection<ProjectMemberRow> _availableEmbedMembers;
		private BindableCollection<TaskAssigneeRow> _selectedAssignees;
		private int? _taskId;
        private int? _projectId;
        private bool _iamDone;
		private bool _iamAssigneed;
        private NotificationsViewModel _notificationsViewModel;

        #region Properties

        public User CurrentUser
		{
			get { return _currentUser; }
			private set
			{
				if (Equals(_currentUser, value)) return;
				_currentUser = value;
				OnPropertyChanged(nameof(CurrentUser));
			}
		}
		public ActivityDetails ActivityDetails
		{
			get { return _activityDetails; }
			set
			{
				if (Equals(_activityDetails, value)) return;
				_activityDetails = value;
				OnPropertyChanged(nameof(IsEnabled));
				OnPropertyChanged(nameof(ActivityDetails));
			}
		}
		public ConnectionMetadata Metadata
		{
			get { return _metadata; }
			set
			{
				if (Equals(_metadata, value)) return;
				_metadata = value;
				OnPropertyChanged(nameof(Metadata));
			}
		}
		public BindableCollection<ProjectMemberRow> AvailableProjectMembers
		{
			get { return _availableProjectMembers; }
			protected set
			{
				if (Equals(AvailableProjectMembers, value)) return;
				_availableProjectMembers = value;
				OnPropertyChanged(nameof(AvailableProjectMembers));
			}
		}
		public BindableCollection<TeamsRow> AvailableTeams
		{
			get { return _availableTeams; }
			protected set
			{
				if (Equals(AvailableTeams, value)) return;
				_availableTeams = value;
				OnPropertyChanged(nameof(AvailableTeams));
			}
		}
		public BindableCollection<TaskAssigneeRow> RemovedAssignees
		{
			get { return _removedAssignees; }
			set
			{
				if (Equals(RemovedAssignees, value)) return;
				_removedAssignees = value;
				OnPropertyChanged(nameof(RemovedAssignees));
			}
		}
		public int AllEmbedMembersCount
		{
			get { return _allEmbeddMembersCount; }
			set
			{
				if (_allEmbeddMembersCount == value) return;
				_allEmbeddMembersCount = value;
				OnPropertyChanged(nameof(AllEmbedMembersCount));
			}
		}
		/// <summary>
		/// Written in two places: OnDataChanged sets it when no row in Data belongs to the current
		/// user, and binding sets it when the current user is among the unassigned project members.
		/// </summary>
		public bool HasCreatorInProjectMembers
		{
			get { return _hasPmManagerRightInProject; }
			set
			{
				if (_hasPmManagerRightInProject == value) return;
				_hasPmManagerRightInProject = value;
				OnPropertyChanged(nameof(HasCreatorInProjectMembers));
			}
		}
		public BindableCollection<ProjectMemberRow> AvailableEmbedMembers
		{
			get { return _availableEmbedMembers; }
			set
			{
				if (Equals(AvailableEmbedMembers, value)) return;
				_availableEmbedMembers = value;
				OnPropertyChanged(nameof(AvailableEmbedMembers));
			}
		}
		public BindableCollection<TaskAssigneeRow> SelectedAssignees
		{
			get { return _selectedAssignees; }
			private set
			{
				if (Equals(SelectedAssignees, value)) return;
				_selectedAssignees = value;
				OnPropertyChanged(nameof(SelectedAssignees));
			}
		}
		public int? TaskId
		{
			get { return _taskId; }
			set
			{
				if (_taskId == value) return;
				_taskId = value;
				OnPropertyChanged(nameof(TaskId));
			}
		}
		public int? ProjectId
		{
			get { return _projectId; }
			set
			{
				if (_projectId == value) return;
				_projectId = value;
				OnPropertyChanged(nameof(ProjectId));
			}
		}
		public int TabOrder => 20;
		/// <summary>
		/// The tab is enabled only once details are loaded and the activity allows viewing members;
		/// the ActivityDetails setter raises IsEnabled because this value depends on it.
		/// </summary>
		public override bool IsEnabled => ActivityDetails != null && ActivityDetails.Activity.CanViewMembersAndAssignees;
        public bool IamDone
        {
            get { return _iamDone; }
            set
            {
                if (_iamDone == value) return;
                _iamDone = value;
                OnPropertyChanged(nameof(IamDone));
            }
        }
		public bool IamAssigneed
		{
			get { return _iamAssigneed; }
			set
			{
				if (_iamAssigneed == value) return;
			    _iamAssigneed = value;
			    OnPropertyChanged(nameof(IamAssigneed));
			}
		}

        #endregion

        /// <summary>
        /// Throws outside design mode, so only the designer can use this constructor; at run time
        /// the IWindowManager overload must be used.
        /// </summary>
        public MembersGridViewModel()
		{
			if(!IsInDesignMode)
				throw new InvalidOperationException();
		}
		/// <summary>
		/// Sample rows for the designer only; SelectedAssignees stays null on this path.
		/// </summary>
		protected override void InitOnDesign()
		{
			base.Data = new BindableCollection<TaskAssigneeRow>
			{
				new TaskAssigneeRow { UserName = "Antony", RoleName = "Administrator"},
				new TaskAssigneeRow { UserName = "Roman", RoleName = "Administrator", WorkIsDone = true}
			};

			AvailableProjectMembers = new BindableCollection<ProjectMemberRow>
			{
				new ProjectMemberRow {UserName = "Antony", RoleName = "Administrator"},
				new ProjectMemberRow {UserName = "Roman", RoleName = "Administrator"}
			};
			RemovedAssignees = new BindableCollection<TaskAssigneeRow>();
            AvailableEmbedMembers = new BindableCollection<ProjectMemberRow>();
            base.InitOnDesign();

		}
		/// <summary>
		/// Creates every collection empty, so the commands and the Clear calls in OnModelBindAsync
		/// find no null collection before the first bind; Data itself is created during binding.
		/// </summary>
		public MembersGridViewModel(IWindowManager windowManager)
		{
			_windowManager = windowManager;
			AvailableProjectMembers = new BindableCollection<ProjectMemberRow>();
			RemovedAssignees = new BindableCollection<TaskAssigneeRow>();
            AvailableEmbedMembers = new BindableCollection<ProjectMemberRow>();
			SelectedAssignees = new BindableCollection<TaskAssigneeRow>();
			DisplayName = EpUiResx.MembersGridViewModel_DisplayName;
		}
		/// <summary>
		/// The caption is rebuilt from the resource every time, so the count is never appended
		/// twice. For 3 rows, ToString(" (0)") gives " (3)". With empty Data, All returns true, so
		/// the assign-to-me flag turns on.
		/// </summary>
		protected override void OnDataChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
		{
			DisplayName = EpUiResx.MembersGridViewModel_DisplayName;
			if (Data != null)
			{
				if (Data.Count > 0)
				{
					DisplayName = DisplayName + Data.Count.ToString(" (0)");
				}
				if (CurrentUser == null)
				{
					_logger.Error("OnDataChanged(): CurrentUser == null");
					HasCreatorInProjectMembers = false;
					return;
				}

				HasCreatorInProjectMembers = Data.All(a => a.UserId != CurrentUser.Id.ToId());
			}
		}
		protected override async Task OnModelBindAsync()
		{
			if (ActivityDetails != null && !ActivityDetails.IsMultiAssigneeSupported)
				throw new InvalidOperationException("Mutli assignee is not supported by this connection.");

			CurrentUser = ActivityDetails.AccountInfo.CurrentUser;
			// Data starts empty, so a task without an id shows an empty grid.
			Data = new BindableCollection<TaskAssigneeRow>();

			var members = await ActivityDetails.Assignees.Available();
			var users = await Ui.AccountInfo.GetUsers();

			// Assignees are fetched only for a task that already has an id.
			if (TaskId.IsNotEmptyOrNullId())
			{
				var assignees = (await ActivityDetails.Assignees.All()).ToList();
				var rows = assignees.Select(TaskAssigneeRow.MapRow).ToList();
				AllEmbedMembersCount = assignees.Count;
				foreach (var row in rows)
				{
					// Users are matched on Id.ToId() against the row's UserId. A row with no
					// matching user keeps its image and gets a null e-mail.
					var user = users.FirstOrDefault(x => x.Id.ToId() == row.UserId);
                    if (user?.Avatar != null)
                        row.UserImage = await user?.Avatar;
                    row.EMail = user?.EMail;
				}
				Data = new BindableCollection<TaskAssigneeRow>(rows);
				// IamDone is true only when the current user has an assignee row with WorkIsDone
				// set; IamAssigneed only needs the row to exist.
				var exists = assignees.FirstOrDefault(x => x.UserId == CurrentUser?.Id.ToId());
			    IamDone = exists?.WorkIsDone == true;
				IamAssigneed = exists != null;
			}

			// The done column is hidden for a new activity, because a task that is not yet saved
			// has no completion state.
			Column<bool>(m => m.WorkIsDone).SetVisible(ActivityDetails?.IsNew != true);

			var memberRows = members.Select(ProjectMemberRow.MapRow).ToList();
			foreach (var row in memberRows)
			{
				var user = users.FirstOrDefault(x => x.Id.ToId() == row.UserId);
                if (user?.Avatar != null)
                    row.UserImage = await user?.Avatar;
            }
			// Cleared before refilling, so binding again does not duplicate entries.
			AvailableProjectMembers.Clear();
			AvailableEmbedMembers.Clear();
			RemovedAssignees.Clear();

            IncludeNewItemsData();

            // Members whose UserId is not in Data become available, and finding the current user
            // among them enables assign-to-me. When assignees were loaded, a member also becomes
            // an auto-assign candidate if its e-mail or user name equals some row's UserName,
            // ignoring case. For example, a row named "anna" matches a member named "Anna".
            memberRows.Where(pm => !Data.Select(assignee => assignee.UserId).Contains(pm.UserId)).Apply(
				p =>
				{
					AvailableProjectMembers.Add(p);
					if (p.UserId == CurrentUser?.Id.ToId())
						HasCreatorInProjectMembers = true;

					if (AllEmbedMembersCount == 0)
						return;
					if (Data.Select(x => x.UserName).Any(displayName => string.Equals(p.UserEmail, displayName, StringComparison.InvariantCultureIgnoreCase)
						|| string.Equals(p.UserName, displayName, StringComparison.InvariantCultureIgnoreCase)))
						AvailableEmbedMembers.Add(p);
				});
			// Candidates found above are turned into new assignee rows at once.
			if(IsAvailableEmbedAssign())
				EmbedAssign();
        }
        /// <summary>
        /// Re-reads the assignees from the server and copies the current user's done state into
        /// both their grid row and IamDone. A user who is not assigned counts as not done.
        /// </summary>
        public async Task UpdateCurrentUserIsDone()
		{
			var assignees = await ActivityDetails.Assignees.All();
			var exists = assignees.FirstOrDefault(x => x.UserId == CurrentUser.Id.ToId());
            var isDone = exists?.WorkIsDone == true;

            var data = Data.FirstOrDefault(x => x.UserId == CurrentUser.Id.ToId());
            if (data != null)
            {
				data.WorkIsDone = isDone;
            }

            IamDone = isDone;
        }
		/// <summary>
		/// The server call comes first and the refresh follows, so the UI shows the state the
		/// server recorded.
		/// </summary>
		public async Task SetCurrentUserIsDone()
		{
			await ActivityDetails.Assignees.Done();
			await UpdateCurrentUserIsDone();
        }
        public async Task SetCurrentUserIsUnDone()
        {
            await ActivityDetails.Assignees.UnDone();
			await UpdateCurrentUserIsDone();
        }
		/// <summary>
		/// Rows with an empty Id are unsaved. Any such row lacking a project-member id gets one
		/// looked up by UserId in a fresh member list. All unsaved rows go to Add in one call, even
		/// when there are none.
		/// </summary>
		protected override async Task OnSubmitModelAsync()
		{
			var notMap = Data.Where(a => a.Id.IsEmptyId()).ToList();
			try
			{
				var members = await ActivityDetails.Assignees.Available();
				notMap.ForEach(x => 
				{
					if(x.ProjectMemberId.IsNotEmptyId())
						return;
					var element = members.FirstOrDefault(y => y.UserId == x.UserId);
					if (element != null)
						x.ProjectMemberId = element.Id.ToId();
				});
					
				await ActivityDetails.Assignees.Add(notMap.Select(a => new ProjectMember { Id = a.ProjectMemberId.ToStringId(), UserId = a.UserId, UserName = a.UserName}).ToArray());
				// Each removed row leaves RemovedAssignees only after its Remove call returns, so
				// if a call fails, the remaining rows stay queued for the next submit.
				var removed = RemovedAssignees.Where(a => a.Id.IsNotEmptyId()).ToList();
				foreach (var tr in removed)
				{
					await ActivityDetails.Assignees.Remove(tr);
					RemovedAssignees.Remove(tr);
				}
			}
			catch (Exception e)
			{
				Notificator.AddException(e);
			}
			NewItemsData?.Clear();
			await base.OnSubmitModelAsync();
		}
        
        #region Bars

        /// <summary>
        /// The Add command is enabled only while members remain to be offered, assign-to-me follows
        /// CanAssignToMe, teams is always enabled, and remove requires a selection.
        /// </summary>
        protected override void GenerateBars(ICollection<BarModel> bars)
		{
			bars.Add(new BarModel
			{
				IsMainMenu = true,
				UseWholeRowBool = true,
				Commands = new BindableCollection<BarCommand>
				{
					new BarCommand(AddAssigneeFromDialog, () => AvailableProjectMembers.Count > 0)
					{
						Content = EpUiResx.MembersGridViewModel_Add,
						ToolTip = EpUiResx.MembersGridViewModel_Add_ToolTip,
                        Glyph = IconLibrary.Assignto_Uri
					},
                    new BarCommand(AssignToMe, CanAssignToMe)
					{
						Content = EpUiResx.MembersGridViewModel_AssignToMe,
						ToolTip = EpUiResx.MembersGridViewModel_AssignToMe_Tooltip,
						Glyph = IconLibrary.Assigntome_Uri
					},
					new BarCommand(AssignToTeams)
					{
						ToolTip = EpUiResx.MembersGridViewModel_AddProjectTeams_ToolTip,
						Glyph = IconLibrary.Team_Uri
					},
					new BarCommand(RemoveAssignees, IsAssigneesSelected)
					{
						ToolTip = EpUiResx.MembersGridViewModel_Remove_ToolTip,
						Glyph = IconLibrary.Delete_Uri,
                        AlignFar = true
					}
				}
			});

			base.GenerateBars(bars);
		}
        /// <summary>
        /// SingleOrDefault expects at most one available row per user. If the current user is not
        /// in the available list, because they are already assigned or not a project member,
        /// nothing happens.
        /// </summary>
        private void AssignToMe()
        {
            if (CurrentUser == null)
            {
                _logger.Error("AssignToMe(): CurrentUser == null");
                return;
            }

            var projectMember = AvailableProjectMembers
                .SingleOrDefault(p => p.UserId == CurrentUser.Id.ToId());

            if (projectMember != null)
                AddProjectMember(projectMember, "assignee");
        }
		/// <summary>
		/// Shows a message and stops when the activity has no team list.
		/// </summary>
		private void AssignToTeams()
		{
			IList<Teams> adt = ActivityDetails.AvailableTeams;
			if (adt == null) { System.Windows.MessageBox.Show("Your list of teams is empty"); return; }
			// Only teams with at least one user not yet assigned are offered. With team users
			// {1,2} and user 1 assigned, the team is offered; with both assigned it is not. A team
			// with no users is never offered, because All on an empty list is true.
			var teams = adt.Where(team => !team.Users.All(p => Data.Select(assignee => assignee.UserId).Contains(p))).Select(TeamsRow.MapRow);
			AvailableTeams = new BindableCollection<TeamsRow>(teams);
			var dialogModel = new SelectTeamViewModel(AvailableTeams);
			if (_windowManager.ShowDialog(dialogModel, settings: new Dictionary<string, object> { { "Topmost", true } }) == true)
            {
                // For each chosen team, only members still in the available list are added, so
                // users who are already assigned are skipped.
                foreach (var selectedTeam in dialogModel.SelectedTeams.ToList())
                {
                    var ids = selectedTeam.Users;
                    var vm = new SelectProjectMemberViewModel(AvailableProjectMembers);
                    foreach (var member in vm.AvailableMembers.Where(p => ids.Contains(p.UserId)))
                    {
                        AddProjectMember(member, "assignee");
                    }
                }
            }
		}
		public bool CanAssignToMe()
		{
			return HasCreatorInProjectMembers;
		}

		private void AddAssigneeFromDialog()
		{
			AddFromDialog("assignee");
		}
		private void AddWatherFromDialog()
		{
			AddFromDialog("watcher");
		}
		/// <summary>
		/// Adds members only when the dialog returns true; closing or cancelling it adds nothing.
		/// </summary>
		private void AddFromDialog(string tag)
		{
			var dialogModel = new SelectProjectMemberViewModel(AvailableProjectMembers);
			if (_windowManager.ShowDialog(dialogModel, settings: new Dictionary<string, object> { { "Topmost", true } }) == true)
			{
				foreach (var selectedMember in dialogModel.SelectedMembers.ToList())
				{
					AddProjectMember(selectedMember, tag);
				}
			}
		}
		/// <summary>
		/// The new row is marked IsNew and has no Id, so RemoveAssign will not queue it for
		/// deletion and submit sends it as unsaved. Any pending removal of the same project member
		/// is cancelled, so re-adding an assignee undoes the removal instead of deleting it.
		/// </summary>
		private void AddProjectMember(ProjectMemberRow projectMemberRow, string tag)
		{
			Data.Add(new TaskAssigneeRow
			{
				ProjectMemberId = projectMemberRow.Id.ToId(), Name = projectMemberRow.Name,
                UserName = projectMemberRow.UserName,
				UserId = projectMemberRow.UserId,
				RoleName = projectMemberRow.RoleName, IsNew = true, WorkIsDone = false, EMail = projectMemberRow.UserEmail,
				UserImage = projectMemberRow.UserImage
			});
			var removed = RemovedAssignees.Where(r => r.ProjectMemberId == projectMemberRow.Id.ToId()).ToList();
			RemovedAssignees.RemoveRange(removed);
			AvailableProjectMembers.Remove(projectMemberRow);
		}
		/// <summary>
		/// Stored rows are queued for deletion once per project-member id; new rows are simply
		/// dropped. The member goes back to the available list if it has a project-member id not
		/// already listed there, or else if no available row shares its e-mail.
		/// </summary>
		private void RemoveAssign(TaskAssigneeRow assigneeRow)
		{
			if (!assigneeRow.IsNew && RemovedAssignees.All(r => r.ProjectMemberId != assigneeRow.ProjectMemberId))
				RemovedAssignees.Add(assigneeRow);
			if (Data.Contains(assigneeRow))
			{
				var projectMemberRow = new ProjectMemberRow
				{
					Id = assigneeRow.ProjectMemberId.ToStringId(),
					Name = assigneeRow.Name,
                    UserName = assigneeRow.UserName,
                    UserId = assigneeRow.UserId,
					RoleName = assigneeRow.RoleName,
					RoleId = assigneeRow.RoleId,
					UserImage = assigneeRow.UserImage,
					UserEmail = assigneeRow.EMail
				};
				if (assigneeRow.ProjectMemberId.IsNotEmptyId() && !AvailableProjectMembers.Any(p => p.Id.ToId() == assigneeRow.ProjectMemberId))
					AvailableProjectMembers.Add(projectMemberRow);
				else if (!AvailableProjectMembers.Any(p => p.UserEmail == assigneeRow.EMail))
					AvailableProjectMembers.Add(projectMemberRow);
				if (NewItemsData.Contains(assigneeRow))
					NewItemsData.Remove(assigneeRow);
				Data.Remove(assigneeRow);
			}
		}
		/// <summary>
		/// Works on a copy of the selection, because each RemoveAssign call removes a row from
		/// Data.
		/// </summary>
		private void RemoveAssignees()
		{
			SelectedAssignees.ToList().ForEach(RemoveAssign);
		}
		public bool IsAssigneesSelected()
		{
			return SelectedAssignees.Count > 0;
		}
		/// <summary>
		/// Skips members whose UserId is already in Data. Each added member also leaves the
		/// available list, matched by Id, and the candidate list is cleared, so a second call adds
		/// nothing. A task without an id puts 0 into TaskId.
		/// </summary>
		private void EmbedAssign()
		{
			foreach (var availableEmbedMember in AvailableEmbedMembers)
			{
				if (!Data.Any(a => a.UserId == availableEmbedMember.UserId))
				{
					Data.Add(new TaskAssigneeRow { ProjectMemberId = availableEmbedMember.Id.ToId(), 
						TaskId = TaskId.GetValueOrDefault(), 
						Name = availableEmbedMember.Name,
						UserName = availableEmbedMember.UserName,
						UserId = availableEmbedMember.UserId,
						RoleName = availableEmbedMember.RoleName, IsNew = true, WorkIsDone = false,
						UserImage = availableEmbedMember.UserImage,
						EMail = availableEmbedMember.UserEmail
					});
					var removed = AvailableProjectMembers.Where(p => p.Id == availableEmbedMember.Id).ToList();
					if(removed!= null) AvailableProjectMembers.RemoveRange(removed);
				}
			}

			AvailableEmbedMembers.Clear();
		}
		public bool IsAvailableEmbedAssign()
		{
			return AvailableEmbedMembers != null && AvailableEmbedMembers.Count > 0;
		}
		#endregion
		/// <summary>
		/// The Id column is hidden. The avatar column is 40 wide with a blank header, and rows sort
		/// by user name. The done column starts hidden and binding decides whether to show it.
		/// </summary>
		protected override void GenerateColumns(ICollection<GridColumnModel> columns)
		{
			base.GenerateColumns(columns);
            AddColumnFor(m => m.Id).Hide();
            AddColumnFor(m => m.UserImage, model => model.AsAvatar()).SetWidth(40).Header = "";
            AddColumnFor(m => m.UserName).SortBy(SortOrder.Ascending);
			AddColumnFor(m => m.RoleName);
			AddColumnFor(m => m.WorkIsDone, model => model.AsTemplate(GridColumnType.SwitchTemplate)).SetWidth(40).Hide().Header="Done";
		}
		/// <summary>
		/// Moves the avatar column to the front and the done column to index 11, then renumbers the
		/// columns. The done column is shown only when IsNew is exactly false, so a null
		/// ActivityDetails hides it here.
		/// </summary>
		protected override void OnModelBinded()
		{
			base.OnModelBinded();
			ColumnIfPresent(x => x.UserImage).Index = 0;
			ColumnIfPresent(x => x.WorkIsDone).SetVisible(ActivityDetails?.IsNew == false).Index = 11;
			AssignIndexes();
		}

        public NotificationsViewModel NotificationsViewModel
        {
            get { return _notificationsViewModel; }
            set
            {
                if (Equals(_notificationsViewModel, value)) return;
                _notificationsViewModel = value;
                OnPropertyChanged(nameof(NotificationsViewModel));
            }
        }
    }
}
