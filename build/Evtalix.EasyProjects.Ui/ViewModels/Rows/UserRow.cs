/*
 * Adapts a user for grid display. MapRow copies the user's fields into a row, EnsureLoadAvatar
 * later awaits the user's Avatar and stores the bytes in UserImage on the UI dispatcher thread,
 * and rows compare equal by Id alone.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.Model;
using Caliburn.Micro;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.Rows
{
    public class UserRow : User, IEquatable<UserRow>
    {
        private byte[] _userImage;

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

        public static UserRow MapRow(User user)
        {
            var result = new UserRow
            {
                Id = user.Id,
                RoleId = user.RoleId,
                RoleName = user.RoleName,
                Login = user.Login,
                FirstName = user.FirstName,
                LastName = user.LastName,
                EMail = user.EMail,
                CustomerName = user.CustomerName,
                IsAvatarEmpty = user.IsAvatarEmpty,
                Roles = user.Roles,
                Name = user.Name,
                Avatar = user.Avatar,
                IsGroup = user.IsGroup,
            };

            return result;
        }

        /// <summary>
        /// Does nothing when there is no Avatar or UserImage already holds bytes. Off the UI thread
        /// the assignment is queued with BeginInvoke, so UserImage may still be null when the
        /// returned task completes.
        /// </summary>
        public async Task EnsureLoadAvatar()
        {
            byte[] av;
            if (Avatar != null && UserImage is null)
            {
                var imageBytes = await Avatar;
                av = imageBytes;
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { UserImage = av; }));
                }
                else
                {
                    UserImage = av;
                }
            }
        }

        /// <summary>
        /// Rows match on Id only, so a freshly mapped copy of a user finds the existing row in a
        /// collection's Remove or Contains.
        /// </summary>
        public bool Equals(UserRow other)
        {
            return Id == other?.Id;
        }
    }
}
