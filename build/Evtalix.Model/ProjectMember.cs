/*
 * Holds one membership as bindable properties that notify only on a real change. ProjectMemberId
 * is the inherited Id seen as an int, and is 0 when Id converts to null.
 */
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A user's membership in a project, with the user's role there. Id is the membership id.
    /// </summary>
    public class ProjectMember : EntityBase
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int ProjectMemberId
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        /// <summary>
        /// ProjectId and UserId are ints that start at 0 until set.
        /// </summary>
        private int _projectId;
        private int _userId;
        /// <summary>
        /// The user's name and email and the role name are plain copies stored next to the ids.
        /// Changing UserId or RoleId leaves them as they were, so a caller that changes an id must
        /// refresh the matching text.
        /// </summary>
        private string _userName;
        private string _userEmail;
        private int _roleId;
        private string _roleName;

        public int ProjectId
        {
            get => _projectId;
            set { if (_projectId == value) return; _projectId = value; NotifyOfPropertyChange(nameof(ProjectId)); }
        }

        public int UserId
        {
            get => _userId;
            set { if (_userId == value) return; _userId = value; NotifyOfPropertyChange(nameof(UserId)); }
        }

        public string UserName
        {
            get => _userName;
            set { if (_userName == value) return; _userName = value; NotifyOfPropertyChange(nameof(UserName)); }
        }

        public string UserEmail
        {
            get => _userEmail;
            set { if (_userEmail == value) return; _userEmail = value; NotifyOfPropertyChange(nameof(UserEmail)); }
        }

        public int RoleId
        {
            get => _roleId;
            set { if (_roleId == value) return; _roleId = value; NotifyOfPropertyChange(nameof(RoleId)); }
        }

        public string RoleName
        {
            get => _roleName;
            set { if (_roleName == value) return; _roleName = value; NotifyOfPropertyChange(nameof(RoleName)); }
        }
    }
}
