using Evtalix.Framework.Settings;

namespace Evtalix.Office.Outlook.Repositories
{
    public partial class OutlookConnection
    {
        /// <summary>
        /// Whether the service the store syncs with is set up (the client settings are complete);
        /// the ribbon offers to reload the service's folders while it is not.
        /// </summary>
        public bool IsServiceInitialized()
        {
            return !_settingsProvider.LoadSettings<ClientSettings>(nameof(IsServiceInitialized)).IsNotConfigured;
        }
    }
}
