/*
 * Adds to a project member a user image byte array that announces each assignment through a
 * property change notification.
 */
using Evtalix.Model;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public class ProjectMemberRow : ProjectMember
    {
        private byte[] userImage;

        public byte[] UserImage
        {
            get { return userImage; }
            set
            {
                userImage = value;
                // This fires on every set, even when the same array is assigned again.
                NotifyOfPropertyChange("UserImage");
            }
        }
    }
}
