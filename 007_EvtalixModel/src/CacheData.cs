using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// The connection's caches of activity and project names (UiData.Cache). The cached lists its
    /// callers read (ActivityNames, ProjectsNames, VisibleProjectsNames) are not held here yet.
    /// </summary>
    public class CacheData : NotifyObjectBase
    {
    }
}
