/*
 * Grid row for one task message: a Message plus the poster's avatar bytes, which load after the
 * row. The image is excluded from JSON and SQLite mapping and raises change notification.
 */
#region using directives

using Evtalix.Model;
using Evtalix.Model.Base;
using Caliburn.Micro;
using Newtonsoft.Json;
using SQLite;
using Message = Evtalix.Model.Message;

#endregion

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView;

public class MessagesRow : Message
{
    #region Properties

    [JsonIgnore]
    [Ignore]
    public byte[] UserImage
    {
        get => userImage;
        set
        {
            if (Equals(UserImage, value))
                return;

            userImage = value;
            NotifyOfPropertyChange(nameof(UserImage));
        }
    }

    #endregion

    #region Fields

    private byte[] userImage;

    #endregion
}
