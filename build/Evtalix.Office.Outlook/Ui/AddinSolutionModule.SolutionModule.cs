using Evtalix.Framework;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class AddinSolutionModule
    {
        private readonly OlApplicationWrapper _applicationWrapper;

        /// <summary>
        /// Puts the add-in's folders (its store's root folder) in the navigation pane's Solutions
        /// module, when the settings have the module enabled, where the user last left it; from then
        /// on a module switch saves its place. Runs at the start and after the store is re-created.
        /// </summary>
        private void AddSolutionModule()
        {
            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                var settings = _settings.Get();
                if (!settings.SolutionModule_Enabled)
                {
                    return;
                }

                var navigationPane = _applicationWrapper.GetActiveExplorer().NavigationPane;
                _solutionsModule = (SolutionsModule)navigationPane.Modules.GetNavigationModule(OlNavigationModuleType.olModuleSolutions);
                // 0: olHideInDefaultModules, the folders are shown in this module only.
                _solutionsModule.AddSolution(_applicationWrapper.GetFolder(_connection.Store.RootFolder), 0);
                if (settings.SolutionModule_Installed)
                {
                    _solutionsModule.Visible = settings.SolutionModule_Visible;
                    _solutionsModule.Position = settings.SolutionModule_Position;
                }

                if (_navPaneEvents == null)
                {
                    _navPaneEvents = (NavigationPaneEvents_12_Event)navigationPane;
                    _navPaneEvents.ModuleSwitch += NavPaneEventsOnModuleSwitch;
                }

                _moduleInstalled = true;
            }, nameof(AddSolutionModule));
        }
    }
}
