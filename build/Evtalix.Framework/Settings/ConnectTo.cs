/*
 * Names the project tracker a connection targets, or none configured.
 */
namespace Evtalix.Framework.Settings
{
    public enum ConnectTo
    {
        NotConfigured,
        EasyProjects,
        Redmine,
        YouTrack,
        Jira
    }
}
