/*
 * Wraps a project member as a grid row that adds a change-notifying image slot, built from a plain
 * member by copying its fields.
 */
using Evtalix.Model;
using Caliburn.Micro;

namespace Evtalix.EasyProjects.Ui.ViewModels.Rows
{
    public class ProjectMemberRow : ProjectMember
    {
        private byte[] _userImage;

        /// <summary>
        /// The setter ignores equal values and otherwise raises a change notification so bound
        /// views redraw; Equals on arrays compares references, so only a new array instance counts
        /// as a change.
        /// </summary>
        public byte[] UserImage
        {
            get => _userImage;
            set
            {
                if (Equals(UserImage, value))
                {
                    return;
                }

                _userImage = value;
                NotifyOfPropertyChange(nameof(UserImage));
            }
        }

        public static ProjectMemberRow MapRow(ProjectMember projectMember)
        {
            var result = new ProjectMemberRow
            {
                Id = projectMember.Id,
                RoleId = projectMember.RoleId,
                RoleName = projectMember.RoleName,
                UserId = projectMember.UserId,
                UserName = projectMember.UserName,
                UserEmail = projectMember.UserEmail,
                ProjectId = projectMember.ProjectId,
            };

            return result;
        }
    }
}
