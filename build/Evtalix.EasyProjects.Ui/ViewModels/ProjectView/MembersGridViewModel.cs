/*
 * Backs a grid of project members. Binding loads all account users and the project's saved
 * members, fills each member's avatar and email from the matching user, and puts each user who is
 * not yet a member into AvailableUsers. Users whose email or name matches a name in the project's
 * imported member list, ignoring case, are added automatically, and the current user may be added
 * too. Adding moves a user from AvailableUsers into Data as a new row; removing does the reverse
 * and records saved rows in RemovedMembers. Submitting sends the new rows as added users and then
 * deletes the recorded rows, so ProjectDetails must be set before binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.EasyProjects.Ui.ViewModels.Dialogs;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Resrces;
using Evtalix.Services;
using Caliburn.Micro;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.ProjectView
{
    public class MembersGridViewModel : UiGridViewModel<ProjectMemberRow>
    {
        static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        readonly IWindowManager _windowManager;

        /// <summary>
        /// Set from the account info at the start of binding. Other code checks it for null, so a
        /// missing user is logged rather than thrown, except in the submit filter.
        /// </summary>
        User _currentUser = null;
        public User CurrentUser
        {
            get => _currentUser;
            private set
            {
                if (Equals(_currentUser, value)) return;
                _currentUser = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Source of the project, its saved members, its imported member names and its teams.
        /// Binding and submit dereference it without a null check.
        /// </summary>
        ProjectDetails _projectDetails;
        public ProjectDetails ProjectDetails
        {
            get => _projectDetails;
            set
            {
                if (Equals(_projectDetails, value)) return;
                _projectDetails = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Users who are not in Data, and so can still be added. AddUser removes from it and
        /// RemoveMember puts users back, which keeps each user in either this list or Data.
        /// </summary>
        BindableCollection<UserRow> _availableUsers;
        public BindableCollection<UserRow> AvailableUsers
        {
            get => _availableUsers;
            protected set
            {
                if (Equals(AvailableUsers, value)) return;

                _availableUsers = value;
                OnPropertyChanged();
            }
        }

        BindableCollection<Rows.TeamsRow> _availableTeams;
        public BindableCollection<Rows.TeamsRow> AvailableTeams
        {
            get => _availableTeams;
            protected set
            {
                if (Equals(AvailableTeams, value)) return;

                _availableTeams = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Saved rows the user has taken out of the grid. They are deleted on the server only at
        /// submit, and re-adding the same user cancels the entry.
        /// </summary>
        BindableCollection<ProjectMemberRow> _removedMembers;
        public BindableCollection<ProjectMemberRow> RemovedMembers
        {
            get => _removedMembers;
            set
            {
                if (Equals(RemovedMembers, value)) return;
                _removedMembers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Despite the name, this is true when the current user is not among the rows in Data. It
        /// is the can-execute condition of the add-me command.
        /// </summary>
        bool _hasCreatorInUsers;
        public bool HasCreatorInUsers
        {
            get => _hasCreatorInUsers;
            set
            {
                if (_hasCreatorInUsers == value) return;

                _hasCreatorInUsers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Number of names in the project's imported member list, or 0 when there is none.
        /// </summary>
        int _allEmbedMembersCount;
        public int AllEmbedMembersCount
        {
            get => _allEmbedMembersCount;
            set
            {
                if (_allEmbedMembersCount == value) return;

                _allEmbedMembersCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Users matched against the imported member names during binding. They are consumed and
        /// cleared by EmbedAssign.
        /// </summary>
        BindableCollection<UserRow> _availableEmbedMembers;
        public BindableCollection<UserRow> AvailableEmbedMembers
        {
            get => _availableEmbedMembers;
            set
            {
                if (Equals(AvailableEmbedMembers, value)) return;
                _availableEmbedMembers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rows picked in the grid that the remove command acts on.
        /// </summary>
        BindableCollection<ProjectMemberRow> _selectedMembers;
        public BindableCollection<ProjectMemberRow> SelectedMembers
        {
            get => _selectedMembers;
            set
            {
                if (Equals(SelectedMembers, value)) return;

                _selectedMembers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only fills Data with two fixed rows. The window manager and the other collections stay
        /// null.
        /// </summary>
        internal MembersGridViewModel()
        {
            Data = new BindableCollection<ProjectMemberRow>
            {
                new ProjectMemberRow
                {
                    UserName = "Jordan",
                    RoleName = "Administrator"
                },
                new ProjectMemberRow
                {
                    UserName = "Taylor",
                    RoleName = "Administrator"
                }
            };
        }

        /// <summary>
        /// The collections are created here so binding can Clear and Add to them without null
        /// checks.
        /// </summary>
        public MembersGridViewModel(IWindowManager windowManager)
        {
            _windowManager = windowManager;
            SelectedMembers = new BindableCollection<ProjectMemberRow>();
            AvailableUsers = new BindableCollection<UserRow>();
            RemovedMembers = new BindableCollection<ProjectMemberRow>();
            AvailableEmbedMembers = new BindableCollection<UserRow>();
            DisplayName = EpUiResx.MembersGridViewModel_DisplayName;
        }

        /// <summary>
        /// Rebuilds the title each time the rows change and re-evaluates whether the add-me command
        /// is offered.
        /// </summary>
        protected override void OnDataChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
        {
            DisplayName = EpUiResx.MembersGridViewModel_ProjectMembers_DisplayName;
            if (Data != null)
            {
                // The custom numeric format keeps the space and parentheses literally, so three
                // rows append " (3)". An empty grid gets no suffix.
                if (Data.Count > 0) DisplayName += Data.Count.ToString(" (0)");

                if (CurrentUser == null)
                {
                    _logger.Error($"OnDataChanged(): {nameof(CurrentUser)} == null");
                    HasCreatorInUsers = false;
                    return;
                }

                // True only when no row belongs to the current user. For example, rows with user
                // ids 4 and 9 and a current user with id 7 give true.
                HasCreatorInUsers = Data.All(a => a.UserId != CurrentUser.Id.ToId());
            }
        }

        protected override async Task OnModelBindAsync()
        {
            CurrentUser = Ui.AccountInfo.CurrentUser;
            if (CurrentUser == null) _logger.Warn($"OnModelBindAsync(): {nameof(CurrentUser)} == null");

            // Every account user is mapped once here. The list is reused both to enrich member
            // rows and to build the available lists.
            var users = (await Ui.AccountInfo.GetUsers()).Select(UserRow.MapRow).ToList();

            // ForEach does not await the async lambdas, so avatars load while binding continues. A
            // member row filled below may copy an image that is not loaded yet.
            users.ForEach(async x => await x.EnsureLoadAvatar());

            // An empty project id means the project is not saved yet, so there are no stored
            // members to fetch and the grid starts empty.
            if (ProjectDetails.Project.Id.IsNotEmptyId())
            {
                var members = (await ProjectDetails.Members.All()).Select(ProjectMemberRow.MapRow).ToList();

                foreach (var row in members)
                {
                    // Member rows carry only ids, so image and email are taken from the account
                    // user with the same id. When no user matches, both are set to null.
                    var user = users.FirstOrDefault(x => x.Id.ToId() == row.UserId);
                    row.UserImage = user?.UserImage;
                    row.UserEmail = user?.EMail;
                    
                }

                Data = new BindableCollection<ProjectMemberRow>(members);
            }
            else
            {
                Data = new BindableCollection<ProjectMemberRow>();
            }

            // When the project has no imported member list, the count is set to 0. A
            // count of 0 skips the name matching below.
            if (ProjectDetails.Project.Members != null)
                AllEmbedMembersCount = ProjectDetails.Project.Members.Count;
            else
                AllEmbedMembersCount = 0;

            // Clearing first keeps a repeated bind from stacking users or old removals on top of
            // earlier results.
            AvailableUsers.Clear();
            AvailableEmbedMembers.Clear();
            RemovedMembers.Clear();

            IncludeNewItemsData();

            // Only users whose id is not already on a row in Data become available. Each of them
            // is then tested against the imported names.
            users
               .Where(u => !Data.Select(member => member.UserId).Contains(u.Id.ToId()))
               .Apply(u =>
                {
                    AvailableUsers.Add(u);
                    // Finding the current user among the non-members means the add-me command can
                    // run, even if Data was empty when OnDataChanged last ran.
                    if (CurrentUser != null && u.Id == CurrentUser.Id) HasCreatorInUsers = true;

                    if (AllEmbedMembersCount == 0) return;

                    if (ProjectDetails.Project.Members.Any(displayName =>
                        string.Equals(u.EMail, displayName, StringComparison.InvariantCultureIgnoreCase)
                     || string.Equals(u.Name, displayName, StringComparison.InvariantCultureIgnoreCase)
                    ))
                        AvailableEmbedMembers.Add(u);
                });

            // Imported matches are added as new rows right away. The rows are stored only when the
            // model is submitted.
            if (IsAvailableEmbedAssign()) await EmbedAssign();

            // Runs after the embedded assignment, and AddMe does nothing when the current user is
            // already a member.
            if (Ui.Metadata.AutoAssigneedCurrentToProject) AddMe();
        }

        protected override async Task OnSubmitModelAsync()
        {
            // Rows without a stored id are the ones added since binding, by dialog, team, add-me
            // or imported-name matching.
            var willAdded = Data.Where(a => a.Id.IsEmptyId()).ToList();

            if (Ui.Metadata.IgnoreCurrentUserToProject)
            {
                willAdded = willAdded.Where(x => x.UserId != CurrentUser.Id.ToId()).ToList();
            }

            // Members.Add is called with the whole array, even when it is empty.
            await ProjectDetails.Members.Add(willAdded.Select(a => new User
            {
                Id = a.UserId.ToStringId(),
                Name = a.UserName,
                RoleId = a.RoleId,
                RoleName = a.RoleName,
            }).ToArray());

            // The list is copied because entries are removed from RemovedMembers inside the loop.
            // Rows without a stored id are skipped and stay in the collection.
            foreach (var memberRow in RemovedMembers.Where(a => a.Id.IsNotEmptyId()).ToList())
            {
                await ProjectDetails.Members.Remove(memberRow);

                // Remove item from collection
                RemovedMembers.Remove(memberRow);
            }

            // The base submit runs only after every add and remove call has completed.
            await base.OnSubmitModelAsync();
        }

        /// <summary>
        /// Builds one main toolbar whose predicates decide when each command is enabled: add needs
        /// available users, add-me needs the current user to be missing from Data, and remove needs
        /// a selection.
        /// </summary>
        protected override void GenerateBars(ICollection<BarModel> bars)
        {
            var mainBar = bars;

            #region Project Members
            mainBar.Add(new BarModel
            {
                IsMainMenu = true,
                UseWholeRowBool = true,
                Commands = new BindableCollection<BarCommand>
                {
                    new BarCommand(AddUsersFromDialog, () => AvailableUsers.Count > 0)
                    {
                        Content = EpUiResx.MembersGridViewModel_AddProjectMember,
                        ToolTip = EpUiResx.MembersGridViewModel_AddProjectMember_ToolTip,
                        Glyph = IconLibrary.Add_Uri
                    },
                    new BarCommand(AddMe, () => HasCreatorInUsers)
                    {
                        ToolTip = EpUiResx.MembersGridViewModel_AddMe_Tooltip,
                        Glyph = IconLibrary.Assigntome_Uri
                    },
                    new BarCommand(AssignToTeams)
                    {
                        ToolTip = EpUiResx.MembersGridViewModel_AddProjectTeams_ToolTip,
                        Glyph = IconLibrary.Team_Uri
                    },
                    new BarCommand(RemoveMembers, () => SelectedMembers.Count > 0)
                    {
                        ToolTip = EpUiResx.MembersGridViewModel_Members_Remove_ToolTip,
                        Glyph = IconLibrary.Delete_Uri
                    }
                }
            });
            #endregion

            base.GenerateBars(bars);
        }

        /// <summary>
        /// Adds the current user only when that user is still in AvailableUsers. If the user is
        /// already a member, nothing happens.
        /// </summary>
        void AddMe()
        {
            if (CurrentUser == null)
            {
                _logger.Error($"{nameof(AddMe)}(): {nameof(CurrentUser)} == null");
                return;
            }

            var item = AvailableUsers.FirstOrDefault(p => p.Id == CurrentUser.Id);
            if (item != null)
            {
                AddUser(item);
            }
        }

        /// <summary>
        /// Offers teams that still have at least one member outside the grid, then adds the
        /// available users from each chosen team.
        /// </summary>
        void AssignToTeams()
        {
            var teams = ProjectDetails.AvailableTeams;
            if (teams == null)
            {
                MessageBox.Show("Your list of teams is empty");
                return;
            }

            // A team is kept when not all of its user ids are in Data. A team with an empty user
            // list is dropped, because All returns true for an empty list.
            var availableItems =  teams
                .Where(
                      team => !team.Users.All(
                          p => Data.Select(
                                assignee => assignee.UserId).Contains(p)))
                .Select(Rows.TeamsRow.MapRow);

            AvailableTeams = new BindableCollection<Rows.TeamsRow>(availableItems);

            var dialog = new SelectTeamViewModel(AvailableTeams);
            var showDialog = _windowManager.ShowDialog(dialog, settings: new Dictionary<string, object>()
            {
                {"Topmost", true},
            });

            // ShowDialog returns a nullable bool, and only an explicit true is taken as
            // confirmation.
            if (showDialog == true)
            {
                foreach (var team in dialog.SelectedTeams.ToList())
                {
                    var ids = team.Users;

                    // This dialog is never shown. Only its AvailableUsers list is read, to pick
                    // the users whose ids belong to the team.
                    var dialog2 = new SelectUserViewModel(AvailableUsers);

                    foreach (var item in dialog2.AvailableUsers.Where(p => ids.Contains(p.Id.ToId())))
                    {
                        AddUser(item);
                    }
                }
            }
        }

        void AddUsersFromDialog()
        {
            var dialog = new SelectUserViewModel(AvailableUsers);
            var showDialog = _windowManager.ShowDialog(dialog, settings: new Dictionary<string, object>()
            {
                {"Topmost", true},
            });

            // A cancelled or closed dialog leaves the grid unchanged.
            if (showDialog == true)
            {
                // The selection is copied before AddUser starts changing AvailableUsers.
                foreach (var item in dialog.SelectedUsers.ToList())
                {
                    AddUser(item);
                }
            }
        }

        /// <summary>
        /// Creates a new row, marked as new, with no stored id, so it is sent at submit. It also
        /// drops any pending removal for the same user id, so a user removed and then re-added is
        /// not deleted at submit.
        /// </summary>
        void AddUser(UserRow userRow)
        {
            if (userRow == null) return;

            var itemRow = new ProjectMemberRow
            {
                UserName = userRow.Name,
                UserId = userRow.Id.ToId(),
                IsNew = true,
                RoleId = userRow.RoleId,
                RoleName = userRow.RoleName,
                UserEmail = userRow.EMail,
                UserImage = userRow.UserImage
            };

            Data.Add(itemRow);
            var removed = RemovedMembers.SingleOrDefault(r => r.UserId == userRow.Id.ToId());
            if (removed != null)
            {
                RemovedMembers.Remove(removed);
            }

            AvailableUsers.Remove(userRow);
        }

        #region Project Members
        /// <summary>
        /// The selection is copied because removing rows from Data can change it during the loop.
        /// </summary>
        void RemoveMembers()
        {
            SelectedMembers.ToList().ForEach(RemoveMember);
        }

        void RemoveMember(ProjectMemberRow projectMemberRow)
        {
            // Rows that came from the server are queued for deletion once, matched by row id. New
            // rows are just dropped, because they were never stored.
            if (!projectMemberRow.IsNew && RemovedMembers.All(r => r.Id != projectMemberRow.Id))
            {
                RemovedMembers.Add(projectMemberRow);
            }

            if (Data.Contains(projectMemberRow))
            {
                // The user goes back to AvailableUsers unless an entry with that id already exists
                // there, which keeps the list free of duplicates.
                if (AvailableUsers.All(p => p.Id.ToId() != projectMemberRow.UserId))
                {
                    var newUserRow = new UserRow()
                    {
                        Name = projectMemberRow.UserName,
                        Id = projectMemberRow.UserId.ToStringId(),
                        RoleName = projectMemberRow.RoleName,
                        RoleId = projectMemberRow.RoleId,
                        EMail = projectMemberRow.UserEmail,
                        UserImage = projectMemberRow.UserImage,
                    };
                    AvailableUsers.Add(newUserRow);
                }

                Data.Remove(projectMemberRow);
            }
        }
        #endregion

        async Task EmbedAssign()
        {
            // Adds each imported match as a new row unless a row for that user is already in Data.
            foreach (var availableEmbedMember in AvailableEmbedMembers)
            {
                if (!Data.Any(a => a.UserId == availableEmbedMember.Id.ToId())) // Member not exist in Data
                {
                    var itemRow = new ProjectMemberRow
                    {
                        UserName = availableEmbedMember.Name,
                        UserId = availableEmbedMember.Id.ToId(),
                        IsNew = true,
                        RoleId = availableEmbedMember.RoleId,
                        RoleName = availableEmbedMember.RoleName,
                        UserEmail = availableEmbedMember.EMail,
                        UserImage = availableEmbedMember.UserImage
                    };

                    Data.Add(itemRow);

                    // Remove assigned member from available members
                    var deleted = AvailableUsers.Where(p => p.Id == availableEmbedMember.Id).ToList();
                    if (deleted != null)
                    {
                        AvailableUsers.RemoveRange(deleted);
                    }
                }
            }
            // Clearing the list makes IsAvailableEmbedAssign return false until the next bind
            // finds new matches.
            AvailableEmbedMembers.Clear();
        }

        /// <summary>
        /// Метод проверяет на наличие подходящих пользователей для привязки
        /// их к команде проекта
        /// </summary>
        /// <returns> True : если пользователи найдены </returns>
        /// <returns> False : если подходящие пользователи не были найдены </returns>
        public bool IsAvailableEmbedAssign()
        {
            // True only between the matching step in binding and the EmbedAssign call that clears
            // the list.
            return (AvailableEmbedMembers.Count > 0);
        }

        protected override void GenerateColumns(ICollection<GridColumnModel> columns)
        {
            base.GenerateColumns(columns);

            // The row id stays in the column set but is hidden. A row without a stored id marks a
            // pending addition.
            AddColumnFor(m => m.Id).Hide();

            // The avatar column is 40 wide and has an empty header.
            AddColumnFor(m => m.UserImage, model => model.AsAvatar()).SetWidth(40).Header = "";
            AddColumnFor(m => m.UserName);
        }
    }
}
