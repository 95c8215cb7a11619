using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// The data group of UiData for a desktop application. No caller reads a member of it yet.
    /// </summary>
    public class DesktopAppData : NotifyObjectBase
    {
    }
}
