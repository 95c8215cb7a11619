using Evtalix.Framework.Settings;

namespace Evtalix.Framework.EventHandlers
{
    /// <summary>
    /// Created when the container starts: records in the common settings that the product has
    /// been installed and run before.
    /// </summary>
    public class UpdateInstalledFlag
    {
        public UpdateInstalledFlag(ISettingsProvider settingsProvider)
        {
            if (!settingsProvider.LoadSettings<CommonSettings>().IsInstalledPre)
            {
                settingsProvider.UpdateSettings<CommonSettings>(s => s.IsInstalledPre = true);
            }
        }
    }
}
