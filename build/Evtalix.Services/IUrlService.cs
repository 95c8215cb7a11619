using System;

namespace Evtalix.Services
{
    /// <summary>
    /// Web addresses of the service's own pages for a task or project, and opening them in the
    /// browser. The key is the service's text identifier where it has one (Redmine).
    /// </summary>
    public interface IUrlService
    {
        void OpenHome();

        void OpenProject(int projectId, string projectKey = null);

        void OpenTask(int taskId, string taskKey = null);

        Uri GetProjectUrl(int projectId, string projectKey = null);

        Uri GetTaskUrl(int taskId, string taskKey = null);
    }
}
