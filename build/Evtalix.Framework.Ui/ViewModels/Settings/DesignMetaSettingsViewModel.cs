/*
 * Design-time view model for storage settings: it passes null for all three base dependencies and
 * fills its groups and events from a default StorageSettings.
 */
using Evtalix.Framework.Settings;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
	public class DesignMetaSettingsViewModel : MetaSettingsViewModel<StorageSettings>
	{
		public DesignMetaSettingsViewModel() : base(null, null, null)
		{
            GroupModels = GetSettingsGroups(new StorageSettings()).ToBindableList();
            EventModels = GetSettingsEvents(new StorageSettings()).ToBindableList();
		}
	}
}
