/*
 * Maps the application's project, member, message, time-entry and activity models to and from the
 * Easy Projects client models, and sends the matching get, query, post, put and delete requests
 * through the client. Reads that show names first load users, roles or project statuses and join
 * them to the results in memory. Project writes refresh the project-name cache. Activity writes
 * pass through MapModelToTask, which normalizes and validates the activity before copying it onto
 * a client task. Successful activity inserts, updates and deletes publish task events, and
 * not-found or forbidden responses are rethrown as InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Client;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework;
using Caliburn.Micro;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Services.Events;
using Evtalix.Services.Exceptions;
using Message = Evtalix.EasyProjects.Client.Model.Message;
using Project = Evtalix.EasyProjects.Client.Model.Project;
using ProjectMember = Evtalix.EasyProjects.Client.Model.ProjectMember;
using TimeLog = Evtalix.EasyProjects.Client.Model.TimeEntry;
using TimeEntry = Evtalix.Model.TimeEntry;
using User = Evtalix.Model.User;
using Role = Evtalix.Model.Role;
using CustomField = Evtalix.Model.CustomField;
using NLog;
using Task = System.Threading.Tasks.Task;
using CustomFieldForType = Evtalix.EasyProjects.Client.Model.CustomFieldForType;
using CustomFieldValue = Evtalix.EasyProjects.Client.Model.CustomFieldValue;

namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        public async Task<Model.Message> PostMessage(Model.Project project, string text, DateTime? postDate = null)
        {
            // The user name in the result comes from the current account rather than from the
            // server response, so no extra user lookup is needed. When postDate is omitted, the
            // local DateTime.Now is used.
            var user = AccountInfo.CurrentUser;
            var msg = await Client.Post(new Message { PostDate = postDate ?? DateTime.Now, MessageText = text, ProjectID = project.Id.ToNullableId(), UserID = user.Id.ToId() });
            return new Model.Message { Id = msg.MessageID.ToStringId(), MessageText = msg.MessageText, ProjectId = msg.ProjectID, UserId = msg.UserID, PostDate = msg.PostDate, UserName = user.Name };
        }

        private async Task<Model.Project> GetAnyTestProject(int skip)
        {
            // Reads one page of at most 30 open projects in the MyProjects scope, newest id first,
            // starting after skip rows.
            var q = await _client.Value.Query<Project>(typeof(MyProjects))
                .FilterRaw(Project.Filter_ProjectStatusCompletedFalse)
                .OrderByDescending(x => x.ProjectID)
                .Skip(skip)
                .Take(30)
                .Execute();
            // First throws if no project in this page has a name starting with "Test Project", so
            // callers need a skip value that lands on such a page.
            return q.Where(x => x.Name.StartsWith("Test Project")).Select(Map).First();
        }

        private async Task<IList<ProjectNames>> GetProjectNames()
        {
            var statuses = await this.GetProjectStatuses();
            // ToDictionary throws on duplicate status ids, and the indexer below throws if a
            // project refers to a status missing from this list.
            var projectStatuses = statuses.ToDictionary(x => x.Id);
            return (await this.GetProjects()).Select(x => new ProjectNames
            {
                Name = x.Name,
                Id = x.ProjectID.ToStringId(),
                ProjectStatusTreatAsCompleted = (bool)projectStatuses[x.ProjectStatusID.ToStringId()].TreatAsCompleted
            }).ToList();
        }

        /// <summary>
        /// Both branches build the same query, and only the completed-project filter differs.
        /// IsDisplayOnlyMyProjects chooses between the MyProjects scope and no scope (null).
        /// </summary>
        private async Task<IList<Project>> GetProjects()
        {
            var settings = _tasksSettingsProvider.Get("GetProjects");
            Task<List<Project>> q;
            if (settings.IsDisplayCompletedProjects)
                q = _client.Value.Query<Project>(settings.IsDisplayOnlyMyProjects ? typeof(MyProjects) : null).ExecutePaged(true);
            else
                q = _client.Value.Query<Project>(settings.IsDisplayOnlyMyProjects ? typeof(MyProjects) : null).FilterRaw(Project.Filter_ProjectStatusCompletedFalse).ExecutePaged(true);
                
            return (await q).ToList();
        }

        private Model.Project Map(Project p)
        {
            // A missing CreatorID becomes -1. Members arrives as one comma-separated string, so
            // "3,7" becomes ["3","7"] and null becomes an empty array. The three tracking flags
            // are set to true for every project.
            return new Model.Project
            {
                Id = p.ProjectID.ToStringId(),
                Name = p.Name,
                Progress = p.Progress,
                CreationDate = p.CreationDate,
                CreatorId = p.CreatorID ?? -1,
                Description = p.Description,
                CustomerId = p.CustomerID,
                ProjectStatusId = p.ProjectStatusID.ToStringId(),
                PriorityId = p.PriorityID.ToStringId(),
                PortfolioId = p.PortfolioId,
                EndDate = p.EndDate,
                StartDate = p.StartDate,
                IsEndDateSelected = p.IsEndDateSelected,
                LastModificationDate = p.LastModificationDate,
                Members = p.Members != null ? p.Members.Split(',') : new string[0],
                HasTimeTracking = true,
                HasFileTracking = true,
                HasTaskTracking = true,
            };
        }

        public async Task<Model.Project> GetProject(int projectId)
        {
            var p = await Client.Get<Project>(projectId);
            return Map(p);
        }

        public async Task<int> Insert(Model.Project project)
        {
            // BillingType is sent as the fixed value 1 for every new project.
            var p = new Project
            {
                Name = project.Name,
                StartDate = project.StartDate,
                EndDate = project.EndDate,
                IsEndDateSelected = project.IsEndDateSelected,
                Description = project.Description,
                ProjectStatusID = project.ProjectStatusId.ToId(),
                PriorityID = project.PriorityId.ToId(),
                Progress = project.Progress,
                CustomerID = project.CustomerId,
                PortfolioId = project.PortfolioId,
                BillingType = 1
            };
            // CreatorId is written onto the caller's model from the current account, and Id is
            // filled in from the server's reply, so the passed object is changed in place.
            project.CreatorId = AccountInfo.CurrentUser.Id.ToId();
            var newProject = await Client.Post(p);
            project.Id = newProject.ProjectID.ToStringId();
            // The cache is updated only after the post succeeds, so a failed create leaves the
            // project-name cache unchanged.
            await Cache.ProjectsNames.AddVal(project);
            // Published on the calling thread, so subscribers run before Insert returns.
            _eventAggregator.PublishOnCurrentThread(new ProjectCreatedEvent { ProjectId = project.Id.ToId(), ProjectName = project.Name });

            return newProject.ProjectID;
        }

        public async Task UpdateProject(Model.Project project)
        {
            // Only the fields listed here are put to the server. The cache entry is then refreshed
            // with the caller's model so that renamed projects show their new name.
            var p = new Project
            {
                ProjectID = project.Id.ToId(),
                Name = project.Name,
                StartDate = project.StartDate,
                EndDate = project.EndDate,
                IsEndDateSelected = project.IsEndDateSelected,
                Description = project.Description,
                ProjectStatusID = project.ProjectStatusId.ToId(),
                PriorityID = project.PriorityId.ToId(),
                Progress = project.Progress
            };
            await Client.Put(p.ProjectID, p);
            await Cache.ProjectsNames.AddVal(project);
        }

        public async Task Delete(Model.Project project)
        {
            await Client.Delete<Project>(project.Id);
       }

        public async Task<IEnumerable<ProjectMember>> AddMembers(int projectId, params User[] users)
        {
            var result = new List<ProjectMember>();
            // Members are posted one at a time in the order of users. If a post fails, members
            // already posted stay on the server and the collected results are lost with the
            // exception.
            foreach (var m in users.Select(u => new ProjectMember { ProjectID = projectId, UserID = u.Id.ToId(), RoleID = u.RoleId }))
                result.Add(await Client.Post(m));

            return result;
        }

        public async Task DeleteMember(Model.ProjectMember member)
        {
            await Client.Delete<ProjectMember>(member.Id);
        }

        public async Task<IList<Model.ProjectMember>> GetMembers(int projectId)
        {
            // An empty project id returns an empty list without querying the server.
            if (projectId.IsEmptyId()) return new List<Model.ProjectMember>();

            var mewbers = await Client.Query<ProjectMember>(null)
                .FilterByEqual(member => member.ProjectID, projectId)
                .OrderBy(x => x.ProjectMemberID)
                .Execute();
            // Users and roles are loaded once and joined in memory for every member row.
            var users = await EpAccount.GetUsers();
            var roles = await EpAccount.GetRoles();
            return mewbers.Select(p =>
            {
                // SingleOrDefault throws if two users share the id. A user or role that is not
                // found gets a placeholder named "N/A", so members whose account or role was
                // removed still appear.
                var u = users.SingleOrDefault(x => x.Id == p.UserID.ToStringId());
                if (u == null)
                    u = new User { Id = p.UserID.ToStringId(), Name = "N/A", EMail = "N/A" };
                var role = roles.SingleOrDefault(r => r.Id == p.RoleID.ToStringId());
                if (role == null) role = new Role { Id = p.RoleID.ToStringId(), Name = "N/A" };
                return new Model.ProjectMember
                {
                    Id = p.ProjectMemberID.ToStringId(),
                    UserId = p.UserID,
                    ProjectId = p.ProjectID,
                    RoleId = p.RoleID,
                    UserName = u.Name,
                    UserEmail = u.EMail,
                    RoleName = role.Name
                };
            }).ToList();
        }

        public string GenerateIdentifierByName(string name)
        {
            // Callers always get a NotSupportedException here.
            throw new NotSupportedException("Identifier is not supported");
        }

        public void Complete(Model.Activity activity)
        {
        }

        public async Task<IEnumerable<Model.Message>> GetMessages(Model.Activity activity)
        {
            // Users are loaded before the query so that each message can be given its author's
            // name.
            var users = await EpAccount.GetUsers();
            // Messages with a null or empty text are filtered out on the server. The select is
            // deferred, so the user lookup runs when the caller enumerates the result, and Single
            // throws there if an author is missing from the user list.
            return
                (from m in await Client.Query<Message>(null).FilterByEqual(x => x.TaskID, activity.Id).FilterBy(x => x.MessageText, null, FilterOperator.NotEqual).FilterBy(x => x.MessageText, string.Empty, FilterOperator.NotEqual).Execute()
                    select new Model.Message { Id = m.MessageID.ToStringId(), MessageText = m.MessageText, ProjectId = m.ProjectID, TaskId = m.TaskID, UserId = m.UserID, PostDate = m.PostDate, UserName = users.Single(u => u.Id == m.UserID.ToStringId()).Name });
        }
        public async Task<Model.Message> PostMessage(Model.Activity activity, string text)
        {
            var user = AccountInfo.CurrentUser;
            // The message is attached to the activity through TaskID. ProjectID in the result is
            // whatever the server returns.
            var message = new Message { PostDate = DateTime.Now, MessageText = text, TaskID = activity.Id.ToNullableId(), UserID = user.Id.ToId() };
            var msg = await Client.Post(message);
            return new Model.Message { Id = msg.MessageID.ToStringId(), MessageText = msg.MessageText, ProjectId = msg.ProjectID, TaskId = msg.TaskID, UserId = msg.UserID, PostDate = msg.PostDate, UserName = user.Name };
        }
        public async Task DeleteMessage(Model.Message message)
        {
            await Client.Delete<Message>(message.Id);
        }

        public Task DeleteTimeLog(TimeEntry timeEntry)
        {
            return Client.Delete<TimeLog>(timeEntry.Id);
        }

        public Task PostTimeLog(int actId, TimeEntry t)
        {
            // The entry is always logged under the current user, whatever user the TimeEntry
            // holds.
            var userId = AccountInfo.CurrentUser.Id.ToId();
            // A null description is sent as an empty string. The cast requires Billable to have a
            // value and throws if it is null.
            var epTimeLog = new TimeLog
            {
                TaskID = actId,
                Description = t.Description ?? "",
                Duration = t.Duration,
                Billable = (bool)t.Billable,
                EntryDate = t.EntryDate,
                UserID = userId
            };
            return Client.Post(epTimeLog);
        }

        /// <summary>
        /// Changes the activity in place before mapping: every date equal to DateTime.MinValue
        /// becomes null, so an unset date is sent as no date. For example, an EndDate of
        /// DateTime.MinValue becomes null and also clears IsEndDateSelected, so the task is not
        /// marked as having a chosen end date.
        /// </summary>
        private async Task<ClientTask> MapModelToTask(Model.Activity activity, ClientTask task = null)
        {
            if (activity.StartDate == null || activity.StartDate == DateTime.MinValue)
                activity.StartDate = null;
            if (activity.EndDate == null || activity.EndDate == DateTime.MinValue)
            {
                activity.EndDate = null;
                activity.IsEndDateSelected = false;
            }
            if (activity.ActualCompletionDate == null || activity.ActualCompletionDate == DateTime.MinValue)
                activity.ActualCompletionDate = null;
            if (activity.CreationDate == null || activity.CreationDate == DateTime.MinValue)
                activity.CreationDate = null;
            if (activity.FixedDate == null || activity.FixedDate == DateTime.MinValue)
                activity.FixedDate = null;
            if (activity.LastModificationDate == null || activity.LastModificationDate == DateTime.MinValue)
                activity.LastModificationDate = null;

            // Validation runs after normalization, so it sees nulls rather than MinValue dates.
            activity.Validate();

            // When Update passes the task read from the server, fields not assigned below keep
            // their server values. Insert starts from an empty task.
            var toUpdateTask = task ?? new ClientTask();

            toUpdateTask.TaskID = activity.Id.ToId();
            toUpdateTask.Name = activity.Name;
            toUpdateTask.StartDate = activity.StartDate;
            toUpdateTask.EndDate = activity.EndDate;
            toUpdateTask.Description = activity.Description;
            toUpdateTask.Duration = activity.Duration;
            toUpdateTask.FixedDate = activity.FixedDate;
            toUpdateTask.LastModificationDate = activity.LastModificationDate;
            toUpdateTask.CreationDate = activity.CreationDate;
            toUpdateTask.ActualCompletionDate = activity.ActualCompletionDate;
            toUpdateTask.IsEndDateSelected = activity.IsEndDateSelected;
            toUpdateTask.IsMilestone = activity.IsMilestone;
            toUpdateTask.HoursLeft = activity.HoursLeft;
            toUpdateTask.EstimatedHours = activity.EstimatedHours;
            toUpdateTask.BillingType = activity.BillingType;
            toUpdateTask.BillingAmount = activity.BillingAmount;
            toUpdateTask.Budget = activity.Budget;
            // A null Billed is sent as false.
            toUpdateTask.Billed = activity.Billed.GetValueOrDefault();
            toUpdateTask.ProjectID = activity.ProjectId.ToNullableId();
            toUpdateTask.ParentID = activity.ParentId.ToNullableId();
            // For a fractional value, Convert.ToInt32 rounds to the nearest integer, and halves go
            // to the even one, so 2.5 becomes 2.
            toUpdateTask.Progress = Convert.ToInt32(activity.Progress);
            toUpdateTask.PriorityID = activity.PriorityId.ToNullableId();
            toUpdateTask.TaskStatusID = activity.TaskStatusId.ToNullableId();
            toUpdateTask.TaskTypeID = activity.TaskTypeId.ToNullableId();
            toUpdateTask.CategoryID = activity.CategoryId;
            toUpdateTask.CreatorID = activity.CreatorId;

            var customFields = await GetActivityCustomFields();
            // The null-conditional operator skips the whole chain, so an activity without custom
            // fields sends CustomFields as null rather than as an empty list.
            toUpdateTask.CustomFields = activity.CustomFields?.Select(f => new CustomFieldValue
            {
                CustomFieldID = f.Id.ToId(),
                Field1 = f.Field1,
                Field2 = f.Field2,
                Field3 = f.Field3,
                Field4 = f.Field4,
                Field5 = f.Field5
            }).ToList();

            return toUpdateTask;
        }

        public async Task Delete(Model.Activity activity)
        {
            _logger.Trace("Delete Activity. ID:{0}", activity.Id);
            try
            {
                await this.Client.Delete<ClientTask>(activity.Id);
                // The Deleted event is published only after the server delete succeeds.
                _eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.Deleted));
                _logger.Info("Activity {0} deleted", activity);
                _logger.Debug("Activity ID:{0} deleted", activity.Id);
            }
            catch (EntityNotFoundException)
            {
                // Subscribers learn that the task no longer exists on the server before the caller
                // gets the exception.
                _eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.RemovedFromServer));
                throw new InvalidOperationException($"Activity {activity} not found on server");
            }
            catch (ForbiddenException ex)
            {
                throw new InvalidOperationException($"Attempt to delete {activity} without permission. Details: {ex.Message}");
            }
        }

        public async Task<int> Insert(Model.Activity activity, Func<int, Task> afterInserted = null)
        {
            _logger.Trace("Create Activity...");
            try
            {
                _logger.Trace("ParentId --> {0}", activity.ParentId);
                // CheckTaskName returning true means a task with this name already exists under
                // the same project and parent, so the insert stops before anything is posted.
                if (await CheckTaskName(activity.ProjectId.ToId(), activity.ParentId.ToNullableId(), activity.Name))
                    throw new Exception(string.Format("Activity named '{0}' already exists.", activity.Name));
                var newTask = await Client.Post(await MapModelToTask(activity));
                _logger.Debug("ParentId <-- {0}", newTask.ParentID);
                // The new server id is written back onto the caller's activity, and the callback
                // receives the same id.
                activity.Id = newTask.TaskID.ToStringId();
                // The callback runs inside the try, so a ForbiddenException raised by its own
                // requests is also turned into an InvalidOperationException.
                if (afterInserted != null)
                    await afterInserted(newTask.TaskID);
            }
            catch (ForbiddenException ex)
            {
                throw new InvalidOperationException($"Attempt to insert {activity} without permission. Details: {ex.Message}");
            }

            // Reached only when the post and the callback both succeed. Any other exception leaves
            // the method before the Inserted event.
            _eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.Inserted));

            _logger.Info("Activity {0} created", activity);
            _logger.Debug("Activity ID:{0} created", activity.Id);

            return activity.Id.ToId();
        }

        public async Task Update(Model.Activity activity)
        {
            try
            {
                // The current server task is fetched first so that fields MapModelToTask does not
                // set survive the put. A not-found error from either the get or the put reaches
                // the handler below.
                var updatingTask = await Client.Get<ClientTask>(activity.Id);

                await Client.Put(activity.Id, await MapModelToTask(activity, updatingTask));

            }
            catch (EntityNotFoundException)
            {
                _eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.RemovedFromServer));
                throw new InvalidOperationException($"Activity {activity} not found on server");
            }
            catch (ForbiddenException ex)
            {
                throw new InvalidOperationException($"Attempt to update {activity} without permission. Details: {ex.Message}");
            }

            // The Updated event is published only after a successful put.
            _eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.Updated));

            _logger.Info("Activity {0} uploaded", activity);
            _logger.Debug("Activity ID:{0} uploaded", activity.Id);
        }
    }
}
