/*
 * Names project modules in snake_case, so ToString on a value yields that exact lowercase text.
 */
namespace Evtalix.Redmine.Services
{
    public enum ProjectModules
    {
        issue_tracking,
        time_tracking,
        news,
        documents,
        files,
        wiki,
        repository,
        boards,
        calendar,
        gantt
    }
}
