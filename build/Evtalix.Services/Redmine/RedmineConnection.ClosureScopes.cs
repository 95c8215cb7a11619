/*
 * Small state-holding classes let callers reach a RedmineConnection's task, account and project
 * services through a shared ConnectionScope, whose connection field each method reads at call
 * time. ActivityScope pairs an activity with its details object. It either forwards watcher,
 * message and insert calls keyed by the activity's id, or loads lookup data for the activity's
 * project into the details. ProjectScope and ProjectIdScope forward member calls, one keyed by a
 * project object's Id and the other by a plain id string. The public fields must be filled in
 * before any method runs.
 */
namespace Evtalix.Services.Redmine
{

    public partial class RedmineConnection : ConnectionBase, IConnection
    {
        private sealed partial class ConnectionScope
        {
            /// <summary>
            /// Requests issue custom fields with both filters left null, then maps each field to
            /// its Metadata in a new list that keeps the same order.
            /// </summary>
            internal async System.Threading.Tasks.Task<System.Collections.Generic.IList<Evtalix.Model.CustomFieldMetadata>> GetCustomFieldMetadata()
            {
                System.Collections.Generic.IList<Evtalix.Model.CustomField> fields = await this.connection.Tasks.GeIssueCustomFields(null, null);
                return System.Linq.Enumerable.ToList<Evtalix.Model.CustomFieldMetadata>(System.Linq.Enumerable.Select<Evtalix.Model.CustomField, Evtalix.Model.CustomFieldMetadata>(fields, (Evtalix.Model.CustomField x) => x.Metadata));
            }
        }

        /// <summary>
        /// Every method below reads some of the activity, details and scope fields without a null
        /// check, so a field left unset fails at its first access.
        /// </summary>
        private sealed class ActivityScope
        {

            public Evtalix.Model.Activity activity;

            public Evtalix.Model.ActivityDetails details;

            public RedmineConnection.ConnectionScope scope;

            public ActivityScope()
            {
            }

            internal System.Threading.Tasks.Task<System.Collections.Generic.IList<Evtalix.Model.User>> GetWatcherCandidates()
            {
                return this.scope.connection.Tasks.GetProjectMembersWithCurrentUser(this.activity.ProjectId);
            }

            internal System.Threading.Tasks.Task AddWatchers(Evtalix.Model.User[] users)
            {
                return this.scope.connection.Tasks.AddWatchers(this.activity.Id, users);
            }

            internal System.Threading.Tasks.Task DeleteWatcher(Evtalix.Model.User user)
            {
                return this.scope.connection.Tasks.DeleteWatchers(this.activity.Id, user);
            }

            internal System.Threading.Tasks.Task AddMessage(Evtalix.Model.Message message)
            {
                return this.scope.connection.Tasks.AddMessage(this.activity.Id, message.MessageText, message.IsPrivateNote);
            }

            /// <summary>
            /// AttachsToSubmit is copied with ToArray directly, so it must be non-null, while a
            /// null WatchersToSubmit is passed on as null. The null last argument is the slot that
            /// InsertWithCallback fills with its callback.
            /// </summary>
            internal System.Threading.Tasks.Task Insert()
            {
                return this.scope.connection.Tasks.Insert(this.activity, this.details.AttachsToSubmit.ToArray(), this.details.WatchersToSubmit?.ToArray(), null);
            }

            internal System.Threading.Tasks.Task InsertWithCallback(System.Func<int, System.Threading.Tasks.Task> onInserted)
            {
                return this.scope.connection.Tasks.Insert(this.activity, this.details.AttachsToSubmit.ToArray(), this.details.WatchersToSubmit?.ToArray(), onInserted);
            }

            /// <summary>
            /// An async void method returns to its caller at the first await, so the caller cannot
            /// await it and AvailableTaskTypes is set only when the request completes. The other
            /// Load methods below behave the same way.
            /// </summary>
            internal async void LoadTaskTypes(Evtalix.Model.Activity item)
            {
                this.details.AvailableTaskTypes = await this.scope.connection.Account.GetTaskTypes(item.ProjectId);
            }

            internal async void LoadTaskVersions(Evtalix.Model.Activity item)
            {
                // Item1 holds the project's versions, and only the open ones are offered; a null
                // list stays null and does not become empty. Item2 sets both the version name
                // and the version id, and when it is null both are cleared.
                System.ValueTuple<System.Collections.Generic.IList<Evtalix.Model.ItemVersion>, Evtalix.Model.ItemVersion> valueTuple = await this.scope.connection.Account.GetItemVersions(item.ProjectId);
                this.details.AvailableTaskVersions = ((valueTuple.Item1 != null) ? System.Linq.Enumerable.ToList<Evtalix.Model.ItemVersion>(System.Linq.Enumerable.Where<Evtalix.Model.ItemVersion>(valueTuple.Item1, (Evtalix.Model.ItemVersion y) => y.IsOpen)) : null);
                this.details.Activity.TaskVersionName = (valueTuple.Item2?.Name);
                this.details.Activity.TaskVersionId = ((valueTuple.Item2 == null) ? null : new int?((valueTuple.Item2.Id).ToId()));
            }

            internal async void LoadTaskCategories(Evtalix.Model.Activity item)
            {
                this.details.AvailableTaskCategories = await this.scope.connection.Account.GetTaskCategories(item.ProjectId);
            }

            internal async void LoadTaskStatuses(Evtalix.Model.Activity item)
            {
                // The request reads project, current status and task type from the scope's
                // activity field, not from the item argument.
                this.details.AvailableTaskStatuses = await this.scope.connection.Tasks.GetNewTaskStatuses(this.activity.ProjectId, this.activity.TaskStatusId, this.activity.TaskTypeId);
            }

            internal async void LoadTimeTracking(Evtalix.Model.Activity item)
            {
                Evtalix.Model.Project project = await this.scope.connection.Projects.Get(item.ProjectId);
                this.details.HasTimeTracking = project.HasTimeTracking;
                // A project without time tracking gives false for both flags. With time tracking,
                // the activity-field flag is true only on an EasyRedmine connection.
                this.details.HasTimeTrackingActivityField = project.HasTimeTracking && this.scope.connection.IsEasyRedmine;
            }

            internal async void LoadCustomFields(Evtalix.Model.Activity item)
            {
                this.activity.CustomFields = await this.scope.connection.Tasks.GeIssueCustomFields(item.ProjectId, item.TaskTypeId);
            }

            /// <summary>
            /// Runs the same request and assignment as LoadCustomFields, so the whole CustomFields
            /// collection is replaced using the item's current project and task type.
            /// </summary>
            internal async void ReloadCustomFields(Evtalix.Model.Activity item)
            {
                this.activity.CustomFields = await this.scope.connection.Tasks.GeIssueCustomFields(item.ProjectId, item.TaskTypeId);
            }

            internal async void LoadDefaultTaskStatus(Evtalix.Model.Activity item)
            {
                // The default status depends only on the item's task type. It must be non-null,
                // because its Id and Name are written to details.Activity before the status list
                // is fetched.
                Evtalix.Model.TaskStatus taskStatus = await this.scope.connection.AccountInfo.DefaultTaskStatus.Invoke(item.TaskTypeId, null);
                this.details.Activity.TaskStatusId = taskStatus.Id;
                this.details.Activity.TaskStatusName = taskStatus.Name;
                // This runs only after the default is applied, and it passes the item's task type
                // but the project and status held on the scope's activity.
                this.details.AvailableTaskStatuses = await this.scope.connection.Tasks.GetNewTaskStatuses(this.activity.ProjectId, this.activity.TaskStatusId, item.TaskTypeId);
            }

        }

        private sealed class ProjectScope
        {

            public Evtalix.Model.Project projectItem;

            public RedmineConnection.ConnectionScope scope;

            public ProjectScope()
            {
            }

            internal System.Threading.Tasks.Task AddMembers(Evtalix.Model.User[] users)
            {
                return this.scope.connection.Projects.AddMembers(this.projectItem.Id, users);
            }

            internal System.Threading.Tasks.Task<System.Collections.Generic.IList<Evtalix.Model.ProjectMember>> GetMembers()
            {
                return this.scope.connection.Projects.GetMembers(this.projectItem.Id);
            }

            internal async System.Threading.Tasks.Task Insert()
            {
                await this.scope.connection.Projects.Insert(this.projectItem);
            }

        }

        private sealed partial class ProjectIdScope
        {
            /// <summary>
            /// Both methods key on this string and do not use the project field.
            /// </summary>
            public string projectId;

            public Evtalix.Model.Project project;

            public RedmineConnection.ConnectionScope scope;

            public ProjectIdScope()
            {
            }

            internal System.Threading.Tasks.Task<System.Collections.Generic.IList<Evtalix.Model.ProjectMember>> GetMembers()
            {
                return this.scope.connection.Projects.GetMembers(this.projectId);
            }

            internal System.Threading.Tasks.Task AddMembers(Evtalix.Model.User[] users)
            {
                return this.scope.connection.Projects.AddMembers(this.projectId, users);
            }

        }

    }

}
