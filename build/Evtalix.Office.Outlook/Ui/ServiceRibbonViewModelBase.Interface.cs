namespace Evtalix.Office.Outlook.Ui
{
    using System.Runtime.InteropServices;
    using Evtalix.EasyProjects.Ui.Events;
    using Evtalix.Framework.Events;
    using Evtalix.Framework.Settings;
    using Evtalix.Framework.Ui.Events;
    using Evtalix.Office.Common;
    using Caliburn.Micro;

    [ComVisible(true)]
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase, IHandle<SettingChanged<ClientSettings>>, IHandle, IHandle<SyncServiceProgressInfo>, IHandle<ShowMyAssigneeFolderRequest>, IHandle<AppInitialized>
    {
    }
}
