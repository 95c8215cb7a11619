/*
 * Wraps the connection tab, taken from a set of settings tabs, as a one-page conductor.
 * OnInitialize adds the first ConnectionViewModelBase found in SettingsTabs as the only item and
 * activates it, so SettingsTabs has to be assigned before initialization. Changing SettingsTabs
 * raises change notifications for both itself and the derived ConnectionViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Resrces;

namespace Evtalix.EasyProjects.Ui.ViewModels.GettingStarted
{
    public class ConnectionCheckViewModel : ViewModelBaseOneActive
    {
        private string _displayName = EpUiResx.GetStarted_Connection_Header;
        private IEnumerable<ISettingsTabViewModel> _settingsTabs;

        public override string DisplayName
        {
            get => _displayName;
            set
            {
                if(string.Equals(_displayName, value, System.StringComparison.Ordinal))
                    return;
                _displayName = value;

                OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// Recomputed on every read rather than cached: returns the first tab whose runtime type
        /// derives from ConnectionViewModelBase, or null when no tab does.
        /// </summary>
        public ConnectionViewModelBase ConnectionViewModel => 
            SettingsTabs.OfType<ConnectionViewModelBase>().FirstOrDefault();

        public IEnumerable<ISettingsTabViewModel> SettingsTabs
        {
            get => _settingsTabs;
            set
            {
                if(Equals(SettingsTabs, value))
                    return;
                _settingsTabs = value;
                
                // ConnectionViewModel has no backing field, so its change is announced here
                // whenever the tab set it is derived from is replaced.
                OnPropertyChanged(nameof(ConnectionViewModel));
                OnPropertyChanged(nameof(SettingsTabs));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Items.AddRange(new IViewModelBase[]
            {
                ConnectionViewModel
            });
            ActiveItem = ConnectionViewModel;
        }
    }
}
