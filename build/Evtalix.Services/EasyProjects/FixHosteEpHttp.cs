/*
 * Runs once at container start to switch the saved Easy Projects root from http to https when its
 * host ends with one particular hosted domain, then saves the changed settings. Any failure is
 * logged and swallowed.
 */
using Evtalix.Framework.Settings;
using Autofac;
using NLog;
using System;
using System.Collections.Generic;

namespace Evtalix.Services.EasyProjects
{
    public class FixHosteEpHttp : IStartable
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly ISettingsProvider _settingsProvider;

        public FixHosteEpHttp(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Start()
        {
            try
            {
                var settings = _settingsProvider.LoadSettings<ClientSettings>();

                if (settings.EasyProjectsRoot.Host.ToLower().EndsWith("go.easyprojects.net"))
                {
                    if (settings.EasyProjectsRoot.Scheme?.ToLower() == "http")
                    {
                        string url = settings.EasyProjectsRoot.OriginalString;

                        url = url.Remove(0, 4)
                                 .Insert(0, "https");

                        settings.EasyProjectsRoot = new Uri(url);

                        _settingsProvider.SaveSettings(settings);

                        _logger.Debug("EasyProjects url updated to https.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catching everything keeps a missing setting or malformed URL from aborting
                // container startup.
                _logger.Error(ex, "An error updating EasyProjects Http -> Https");
            }
        }
    }
}
