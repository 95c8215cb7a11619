/*
 * Reads activities and the lookup data around them through lr, inside the Operations helper of
 * RedmineConnection. Get and Update both return the activity that lr.Tasks.Get finds for the given
 * string. ExtractPriority turns a Priorities value into a Priority record. GetMapping bundles an
 * activity with its project's task types, statuses, categories and versions, plus the priorities
 * and time-entry activities that are not tied to a project.
 */
using System.Diagnostics;
namespace Evtalix.Services.Redmine
{
    using Framework;
    using Model;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// The RedmineConnection class.
    /// Implements the <see cref="Evtalix.Services.ConnectionBase" />
    /// Implements the <see cref="Evtalix.Services.IConnection" />
    /// </summary>
    /// <seealso cref="Evtalix.Services.ConnectionBase" />
    /// <seealso cref="Evtalix.Services.IConnection" />
    public partial class RedmineConnection : ConnectionBase, IConnection
    {
        private sealed partial class Operations
        {
            public async Task<Activity> Get(
                string key)
            {
                var act = await lr.Tasks.Get(
                    key);
                return act;
            }

            public async Task<Activity> Update(
                string act)
            {
                var rec = await lr.Tasks.Get(
                    act);
                return rec;
            }

            /// <summary>
            /// Default asks for the account's default priority. Low, Normal and High each fetch the
            /// whole priority list again and take the first entry whose Name matches exactly, so
            /// First throws InvalidOperationException if no entry has that name.
            /// </summary>
            async Task<Priority> ExtractPriority(
                Priorities priorities)
            {
                switch (priorities)
                {
                    case Priorities.Default:
                        return await lr.Account.GetDefaultPriority();
                    case Priorities.Low:
                        return (await lr.Account.GetTaskPriorities())
                            .First(x => x.Name == "Low");
                    case Priorities.Normal:
                        return (await lr.Account.GetTaskPriorities())
                            .First(x => x.Name == "Normal");
                    case Priorities.High:
                        return (await lr.Account.GetTaskPriorities())
                            .First(x => x.Name == "High");
                    // Any other value, such as a cast integer outside the enum, throws with the
                    // parameter name "priority".
                    default:
                        throw new ArgumentOutOfRangeException("priority", priorities, null);
                }
            }

            async Task<ActivityDetails> GetMapping(
                Activity ins)
            {
                // A null activity gives a null result instead of an exception.
                if (ins == null)
                    return null;
                // Each lookup is awaited one after another in the order written. Statuses depend
                // on the activity's current status and type, and only Item1 of the version result
                // is kept.
                return new ActivityDetails
                {
                    Activity = ins,
                    AvailableTaskTypes = await this.lr.Account.GetTaskTypes(ins.ProjectId),
                    AvailableTaskStatuses = await this.lr.Tasks.GetNewTaskStatuses(ins.ProjectId, ins.TaskStatusId, ins.TaskTypeId),
                    AvailableTaskCategories = await this.lr.Account.GetTaskCategories(ins.ProjectId),
                    AvailablePriorities = await this.lr.Account.GetTaskPriorities(),
                    AvailableTaskVersions = (await this.lr.Account.GetItemVersions(ins.ProjectId)).Item1,
                    AvailableTimeActivities = await this.lr.Account.GetTimeEntryActivities()
                };
            }
        }
    }
}
