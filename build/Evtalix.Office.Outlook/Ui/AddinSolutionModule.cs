/*
 * Keeps a custom Outlook solution module in step with the add-in's stored UI settings. Both the
 * app-initialized and the store-recreated messages run the same AddSolutionModule setup. On each
 * navigation-pane module switch, the handler copies the module's current visibility and position
 * into OutlookUiSettings, doing the work through the application's background dispatcher. The
 * _moduleInstalled flag and the _solutionsModule reference are shared between setup and this
 * handler, and the handler saves nothing until both show the module is in place.
 */
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Caliburn.Micro;
using NLog;
using System;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class AddinSolutionModule: IHandle<AppInitialized>, IHandle<StoreReCreated>
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();


        private readonly OutlookConnection _connection;
        private readonly ISettingsProvider<OutlookUiSettings> _settings;
        /// <summary>
        /// Outlook object whose Visible and Position are read on every module switch; while it is
        /// null the handler only logs a warning.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.SolutionsModule _solutionsModule;
        private Microsoft.Office.Interop.Outlook.NavigationPaneEvents_12_Event _navPaneEvents;
        /// <summary>
        /// Checked together with _solutionsModule before any state is read; false makes the handler
        /// return without touching settings.
        /// </summary>
        private bool _moduleInstalled;

        public AddinSolutionModule(OlApplicationWrapper applicationWrapper, OutlookConnection connection, ISettingsProvider<OutlookUiSettings> settings)
        {
            _applicationWrapper = applicationWrapper;
            _connection = connection;
            _settings = settings;
        }

        public void Handle(AppInitialized message)
        {
            this.AddSolutionModule();
        }

        public void Handle(StoreReCreated message)
        {
            this.AddSolutionModule();
        }

        private void NavPaneEventsOnModuleSwitch(Microsoft.Office.Interop.Outlook.NavigationModule currentModule)
        {
            _logger.DoInBackgroundApplicationDispatcher(() =>
            {
                try
                {
                    // Settings are read before the install check, so a failing settings provider
                    // is caught and logged even when the module is absent.
                    var settings = _settings.Get();

                    if (!_moduleInstalled || _solutionsModule == null)
                    {
                        _logger.Warn("Can't save state: Soluton module not installed.");
                        return;
                    }

                    // Both values are captured once so the same snapshot is compared and then
                    // written.
                    var visible = _solutionsModule.Visible;
                    var position = _solutionsModule.Position;

                    // Example: stored Visible true and Position 3, module now Visible true and
                    // Position 5; the positions differ, so the update writes Installed true,
                    // Visible true, Position 5. With SolutionModule_Enabled false the update runs
                    // even when both values already match.
                    if (!settings.SolutionModule_Enabled || settings.SolutionModule_Visible != visible ||
                        settings.SolutionModule_Position != position)
                    {
                        _settings.UpdateSettings((x) =>
                        {
                            x.SolutionModule_Installed = true;
                            x.SolutionModule_Visible = visible;
                            x.SolutionModule_Position = position;
                        });
                    }
                }
                catch (Exception e)
                {
                    // Errors are reported as non-critical telemetry and logged, not rethrown, so a
                    // failed read or save never escapes the background work.
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(e, "Custom Solution Module State Saving");
                    _logger.Error(e, "An error while saving custom Solution Module state.");
                }
            });
        }
    }
}
