/*
 * Turns project and issue ids into browser links under the configured server root and opens them
 * through the web browser service. The settings in _clientSettings are read once at construction
 * and replaced on each SettingChanged<ClientSettings> message, so later links use the new root.
 */
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Settings;
using Evtalix.Services;
using System;

namespace Evtalix.Redmine
{
    /// <summary>
    /// Builds browser links for projects and issues from the configured server root and reloads
    /// settings when they change.
    /// </summary>
    public class RedmineUrlService : IUrlService, Caliburn.Micro.IHandle<SettingChanged<ClientSettings>>
    {
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Not readonly because Handle swaps it; when null, GetUri returns a fixed fallback URI
        /// instead of throwing.
        /// </summary>
        private ClientSettings _clientSettings;
        private readonly IWebBrowserService _webBrowserService;

        public RedmineUrlService(ISettingsProvider settingsProvider, IWebBrowserService webBrowserService)
        {
            _settingsProvider = settingsProvider;
            _webBrowserService = webBrowserService;
            // Settings are loaded from the provider.
            _clientSettings = _settingsProvider.LoadSettings<ClientSettings>();
        }

        public void OpenHome()
        {
            // A null relative path appends nothing, so this opens the bare server root.
            _webBrowserService.OpenUrlInDefaultBrowser(GetUri(null));
        }

        public void OpenProject(int projectId, string projectKey = null)
        {
            // Empty ids are rejected before a browser is opened.
            if (projectId.IsEmptyId())
                throw new ArgumentOutOfRangeException(nameof(projectId));

            _webBrowserService.OpenUrlInDefaultBrowser(GetProjectUrl(projectId));
        }

        public void OpenTask(int taskId, string taskKey = null)
        {
            if (taskId.IsEmptyId())
                throw new ArgumentOutOfRangeException(nameof(taskId));

            _webBrowserService.OpenUrlInDefaultBrowser(GetTaskUrl(taskId));
        }

        /// <summary>
        /// There is no id check here, unlike the Open methods, and the key argument is ignored.
        /// </summary>
        public Uri GetProjectUrl(int projectId, string projectKey = null)
        {
            return GetUri($"/projects/{projectId}");
        }

        public Uri GetTaskUrl(int taskId, string taskKey = null)
        {
            return GetUri($"/issues/{taskId}");
        }

        private Uri GetUri(string relaitiveUrl)
        {
            if (_clientSettings == null)
            {
                return new Uri(@"http:\\unknown\");
            }

            return new Uri($"{_clientSettings.EasyProjectsRoot.AbsoluteUri.Replace("/rest/v1", "").Replace("/rest.ashx/v1", "").TrimEnd('/')}{relaitiveUrl}");
        }

        public void Handle(SettingChanged<ClientSettings> message)
        {
            // The message payload is unused; the settings are loaded again from the provider.
            _clientSettings = _settingsProvider.LoadSettings<ClientSettings>();
        }
    }
}
