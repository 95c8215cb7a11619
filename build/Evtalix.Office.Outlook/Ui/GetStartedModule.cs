/*
 * Runs the first-start flow when the app initializes. It marks IsGetStartedDisplayed and saves it
 * before checking client configuration, so ShowGetStartedEvent is published at most once, on the
 * first run.
 */
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Services.Ui.Events;
using Autofac;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Office.Outlook.Ui
{
    public class GetStartedModule : IHandle<AppInitialized>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsProvider _settingsProvider;
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public GetStartedModule(IEventAggregator eventAggregator, ISettingsProvider settingsProvider)
        {
            _eventAggregator = eventAggregator;
            _settingsProvider = settingsProvider;
        }

        public void Handle(AppInitialized message)
        {
            var settings = _settingsProvider.LoadSettings<CommonSettings>();
            if (settings.IsGetStartedDisplayed) return;

            _logger.Debug("ShowGetStartedEvent");
            settings.IsGetStartedDisplayed = true;
            _settingsProvider.SaveSettings(settings);

            // The flag is already saved, so a client that is configured on first run never sees
            // the screen later either.
            if (!_settingsProvider.LoadSettings<ClientSettings>().IsNotConfigured)
            {
                return;
            }

            _eventAggregator.PublishOnUIThread(new ShowGetStartedEvent());
        }
    }
}
