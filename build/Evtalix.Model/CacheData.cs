using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// The connection's caches of activity and project names (UiData.Cache). ProjectsNames holds
    /// the projects the connection reads, VisibleProjectsNames those the lookups and the project
    /// folders show.
    /// </summary>
    public class CacheData : NotifyObjectBase
    {
        public CachedListImpl<TaskNames> ActivityNames { get; set; }

        public CachedListImpl<ProjectNames> ProjectsNames { get; set; }

        public CachedListImpl<ProjectNames> VisibleProjectsNames { get; set; }
    }
}
