/*
 * Builds browser URLs for the Easy Projects web pages from the configured REST root and opens them
 * in the default browser. Settings are loaded in the constructor and reloaded whenever a
 * ClientSettings change message is handled, so URLs follow the latest root. The Open methods check
 * the id and delegate to the Get methods, and every URL is made by GetUri.
 */
using System;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Settings;
using Caliburn.Micro;

namespace Evtalix.Services.EasyProjects
{
    public class EpUrlService : IUrlService, IHandle<SettingChanged<ClientSettings>>
    {
        ClientSettings _clientSettings;
        readonly ISettingsProvider _settingsProvider;
        readonly IWebBrowserService _webBrowserService;

        public EpUrlService(ISettingsProvider settingsProvider, IWebBrowserService webBrowserService)
        {
            _settingsProvider = settingsProvider;
            _webBrowserService = webBrowserService;
            _clientSettings = _settingsProvider.LoadSettings<ClientSettings>();
        }
               
        public void OpenHome()
        {
            // A null relative part adds nothing to the concatenation in GetUri, so this opens the
            // site root.
            _webBrowserService.OpenUrlInDefaultBrowser(GetUri(null));
        }
               
        public void OpenProject(int projectId, string projectKey = null)
        {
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
               
        public Uri GetProjectUrl(int projectId, string projectKey = null)
        {
            return GetUri($"/ProjectDetails.aspx?ID={projectId}");
        }
               
        public Uri GetTaskUrl(int taskId, string taskKey = null)
        {
            return GetUri($"/TaskDetails.aspx?ID={taskId}");
        }

        Uri GetUri(string relaitiveUrl)
        {
            // Without loaded settings a fixed fallback Uri is returned instead of throwing.
            if (_clientSettings == null)
                return new Uri(@"http:\\unknown\");

            string baseUrl = _clientSettings.EasyProjectsRoot.AbsoluteUri
                .Replace("/rest/v1", "")
                .Replace("/rest.ashx/v1", "")
                .TrimEnd('/');

            return new Uri(baseUrl + relaitiveUrl);
        }
        public void Handle(SettingChanged<ClientSettings> message)
        {
            _clientSettings = _settingsProvider.LoadSettings<ClientSettings>();
        }
    }
}
