/*
 * Turns the app's Task, time entry, message and attachment models into the remote API's entity
 * types and back, and sends create, read, update and delete calls for them through the injected
 * client. Reads are mostly returned as IObservable pipelines built on client queries. Writes
 * mostly block on the client's observables with Wait. GetTasks joins four lookups (tasks,
 * task-list rows, project names, task statuses) into enriched models, and Get and All both go
 * through it. Settings decide which completed or old tasks are left out, and the connection
 * supplies the current user, projects and users. Task changes and attachment write errors are
 * announced on the ReactiveUI MessageBus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Joins;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Model.Adapters;
using Evtalix.Services.Messages;
using EvbeVel.Client;
using ReactiveUI;
using Task = Evtalix.Model.Task;
using TaskStatus = EasyProjects.ClientModel.Entities.TaskStatus;
using IClientSettings = Evtalix.Framework.IClientSettings;
using IEasyProjectsClient = EvbeVel.Client.IEasyProjectsClient;
using TaskEntity = EasyProjects.ClientModel.Entities.Task;
using NLog;

namespace Evtalix.Services.EasyProjects
{
	/// <summary>
	/// Implements both the task-specific service and the generic data service for Task. Get, All,
	/// Insert, Update and Delete are the generic entry points. The rest are task-specific
	/// operations that share the same client and connection.
	/// </summary>
	public class TaskService : ITaskService, IDataService<Task>
	{
		/// <summary>
		/// Read on every task or parent-task query. It decides whether completed tasks are returned
		/// and whether tasks that ended some days ago are dropped.
		/// </summary>
		private readonly IClientSettings _settings;
		private readonly IEasyProjectsClient _client;
		/// <summary>
		/// Supplies the current user, used as author for attachments and messages, plus the project
		/// and user lookups used to fill names and post authors.
		/// </summary>
		private readonly EasyProjectsConnection _connection;
        private static readonly Logger Logger = LogManager.GetLogger("TaskService");

		/// <summary>
		/// All three dependencies are required. A null argument throws ArgumentNullException before
		/// any field is set, so an instance never exists with a missing dependency.
		/// </summary>
		public TaskService(IClientSettings settings, IEasyProjectsClient client, EasyProjectsConnection connection)
		{
			if (settings == null)
				throw new ArgumentNullException("settings", "[NullGuard] settings is null.");

			if (client == null)
				throw new ArgumentNullException("client", "[NullGuard] client is null.");

			if (connection == null)
				throw new ArgumentNullException("connection", "[NullGuard] connection is null.");

			_settings = settings;
			_client = client;
			_connection = connection;
		}

		/// <summary>
		/// Uploads attachments concurrently, one Parallel.ForEach body per item, and each body
		/// blocks on its own HTTP calls. Upload failures are not thrown to the caller. They are
		/// reported per task as an ErrorTaskWrite message.
		/// </summary>
		public void AddAttachments(params TaskAttachment[] attachments)
		{
			if (attachments == null)
				throw new ArgumentNullException("attachments", "[NullGuard] attachments is null.");

			Parallel.ForEach(attachments, attachment =>
			{
				// Attachments with no content are skipped without any request or error message.
				if (attachment.FileContents == null)
					return;

				// FileContents must hold a byte array. The cast sits outside both try blocks, so
				// any other type throws out of the parallel loop rather than being reported on the
				// bus.
				using (var stream = new MemoryStream((byte[])attachment.FileContents))
				{
					// Assign current user as the author
					attachment.UserId = _connection.CurrentUser.UserId;
					attachment.User = _connection.CurrentUser;

					global::EasyProjects.ClientModel.Entities.TaskAttachment newAttachment = null;
					bool useFallback = false;

					// Request a new ID for attachment in EasyProjects
					try
					{
						// First creates the attachment record to obtain a server ID. Any exception
						// here only switches to the fallback upload, and nothing is reported.
						newAttachment = InsertAttachment(attachment);
					}
					catch (Exception)
					{
						useFallback = true;
					}

					// Attach the file to the task
					try
					{
						if (!useFallback)
						{
							// Normal path: streams the file bytes into the record just created,
							// addressed by its TaskAttachmentID, with the content type guessed
							// from the file name.
							var upload = new global::EasyProjects.ClientModel.Entities.TaskAttachmentUpdateUpload
							             {
								             TaskAttachmentID = newAttachment.TaskAttachmentID,
								             Stream = stream,
								             FileName = attachment.FileName,
								             ContentType = StreamUtility.GetContentType(attachment.FileName),
							             };

							_client.PostAsync(upload).Wait();
						}
						else
						{
							// When fails to acquire new ID for the attachment in EasyProjects due to some API issues, use fallback method to attach the file.
							var upload = new global::EasyProjects.ClientModel.Entities.TaskAttachmentUpload
							{
								TaskID = attachment.TaskId,
								Stream = stream,
								FileName = attachment.FileName,
								ContentType = StreamUtility.GetContentType(attachment.FileName),
							};

							_client.PostAsync(upload).Wait();
						}
					}
					catch (Exception e)
					{
						// Any failure of either upload goes onto the message bus, keyed by the
						// task ID as a string, together with the exception message. The loop
						// continues with the other attachments.
						MessageBus.Current.SendMessage(new ErrorTaskWrite { EntryId = Convert.ToString(attachment.TaskId), Error = e.Message });
					}
				}
			});
		}

		/// <summary>
		/// Builds the attachment metadata entity from the model and posts it. Wait returns the last
		/// value the client's observable produces, which is the created record carrying its new
		/// TaskAttachmentID.
		/// </summary>
		private global::EasyProjects.ClientModel.Entities.TaskAttachment InsertAttachment(TaskAttachment attachment)
		{
			var taskAttachment = new global::EasyProjects.ClientModel.Entities.TaskAttachment
			                     {
				                     TaskID = attachment.TaskId,
				                     Description = attachment.Description,
				                     FileName = attachment.FileName,
				                     UploadDate = attachment.PostDate,
				                     UserID = _connection.CurrentUser.UserId,
				                     FileType = StreamUtility.GetContentType(attachment.FileName),
			                     };

			return _client.PostAsync(taskAttachment).Wait();
		}

		/// <summary>
		/// Blocks until the first TaskAttachmentStream arrives for the given ID. A null stream on
		/// it becomes an InvalidOperationException rather than a null return.
		/// </summary>
		public Stream GetAttachmentAsStream(int taskAttachmentId)
		{
			return _client.GetAsync<global::EasyProjects.ClientModel.Entities.TaskAttachmentStream>(taskAttachmentId)
			              .First().Stream ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IO.Stream Evtalix.Services.EasyProjects.TaskService::GetAttachmentAsStream(System.Int32)' is null.");
		}

		/// <summary>
		/// Posts the home-page done state for the task and blocks until it completes. Only after
		/// that is a TaskUpdateRequest published, so listeners refresh after the server has
		/// accepted the change.
		/// </summary>
		public void MarkAsDone(int taskId)
		{
			_client.PostAsync(new EvbeVel.Client.HomePage.HomePageTaskDone
			                  {
				                  TaskId = taskId,
				                  DoneState = "IamDone"
			                  }).Wait();

			// Service EasyProjects notification about task change
			MessageBus.Current.SendMessage(new TaskUpdateRequest { TaskId = taskId });
		}

		/// <summary>
		/// Only the null check runs. No request is made for a non-null task.
		/// </summary>
		public void Complete(Task task)
		{
			if (task == null)
				throw new ArgumentNullException("task", "[NullGuard] task is null.");
		}

		/// <summary>
		/// Converts the model into the API entity. It writes back into the passed model:
		/// DateTime.MinValue in any nullable date becomes null, and a real EndDate sets
		/// IsEndDateSelected on the model.
		/// </summary>
		private global::EasyProjects.ClientModel.Entities.Task MapModelToTask(Model.Task task)
		{
			if (task.StartDate != null && task.StartDate == DateTime.MinValue)
				task.StartDate = null;

			// Example: EndDate equal to DateTime.MinValue becomes null and IsEndDateSelected stays
			// as it was. Any other non-null EndDate forces IsEndDateSelected to true before
			// mapping.
			if (task.EndDate != null && task.EndDate == DateTime.MinValue)
				task.EndDate = null;
			else if (task.EndDate != null)
				task.IsEndDateSelected = true;

			if (task.ActualCompletionDate != null && task.ActualCompletionDate == DateTime.MinValue)
				task.ActualCompletionDate = null;

			if (task.CreationDate != null && task.CreationDate == DateTime.MinValue)
				task.CreationDate = null;

			if (task.FixedDate != null && task.FixedDate == DateTime.MinValue)
				task.FixedDate = null;

			if (task.LastModificationDate != null && task.LastModificationDate == DateTime.MinValue)
				task.LastModificationDate = null;

			// Validate the task, to avoid API exceptions
			task.Validate();

			// Map the Model.Task to the EasyProjects task
			return new global::EasyProjects.ClientModel.Entities.Task
			       {
				       TaskID = task.TaskId,
				       Name = task.Name,
				       StartDate = task.StartDate,
				       EndDate = task.EndDate,
				       Description = task.Description,
				       Duration = task.Duration,
				       FixedDate = task.FixedDate,
				       LastModificationDate = task.LastModificationDate,
				       CreationDate = task.CreationDate,
				       ActualCompletionDate = task.ActualCompletionDate,
				       IsEndDateSelected = task.IsEndDateSelected,
				       ProjectID = task.ProjectId,
				       ParentID = task.ParentId,
				       Progress = task.Progress,
				       PriorityID = task.PriorityId,
				       TaskStatusID = task.TaskStatusId,
				       TaskTypeID = task.TaskTypeId,
				       CategoryID = task.CategoryId,
				       CreatorID = task.CreatorId
			       };
		}

		/// <summary>
		/// Creates the task remotely. The server-assigned TaskID is copied back onto the model only
		/// when the returned observable yields the created entity, so callers must subscribe before
		/// reading task.TaskId.
		/// </summary>
		public IObservable<Unit> Insert(Task task)
		{
			if (task == null)
				throw new ArgumentNullException("task", "[NullGuard] task is null.");

			Logger.Debug("ParentId --> {0}", task.ParentId);

			// MapModelToTask runs immediately, so the date normalisation and Validate happen at
			// call time even if the result is never subscribed.
			return _client.PostAsync(MapModelToTask(task))
			              .Do(newTask =>
			                  {
				                  Logger.Debug("ParentId <-- {0}", newTask.ParentID);
				                  task.TaskId = newTask.TaskID;
			                  })
			              .Select(t => Unit.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<System.Reactive.Unit> Evtalix.Services.EasyProjects.TaskService::Insert(Evtalix.Model.Task)' is null.");
		}

		/// <summary>
		/// Sends the whole mapped task as a PUT keyed by its ID as a string. Validate runs here and
		/// again inside MapModelToTask.
		/// </summary>
		public IObservable<Unit> Update(Task task)
		{
			if (task == null)
				throw new ArgumentNullException("task", "[NullGuard] task is null.");

			// Validate the task, to avoid API exceptions
			task.Validate();

			return _client.PutAsync(Convert.ToString(task.TaskId), MapModelToTask(task)) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<System.Reactive.Unit> Evtalix.Services.EasyProjects.TaskService::Update(Evtalix.Model.Task)' is null.");
		}

		/// <summary>
		/// Deletes by ID through the client. The returned observable carries the outcome, and
		/// nothing else is cleaned up here.
		/// </summary>
		public IObservable<Unit> Delete(int taskId)
		{
			return _client.DeleteAsync<global::EasyProjects.ClientModel.Entities.Task>(Convert.ToString(taskId)) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<System.Reactive.Unit> Evtalix.Services.EasyProjects.TaskService::Delete(System.Int32)' is null.");
		}

		/// <summary>
		/// Returns the task's assignees with their user IDs resolved through the project's
		/// membership list.
		/// </summary>
		public IObservable<TaskAssignee> GetAssignees(ITaskAdapter task)
		{
			if (task == null)
				throw new ArgumentNullException("task", "[NullGuard] task is null.");

			// ToList runs the member query synchronously at call time. The membership list is
			// fetched before any assignee is requested, and it is shared by every assignee mapped
			// later.
			var projectMembers = _client.Query<global::EasyProjects.ClientModel.Entities.ProjectMember>()
			                            .Where(m => m.ProjectID == task.ProjectId)
			                            .Select(m => new ProjectMember
			                                         {
				                                         ProjectMemberId = m.ProjectMemberID,
				                                         ProjectId = m.ProjectID,
				                                         UserId = m.UserID,
				                                         RoleId = m.RoleID
			                                         })
			                            .ToList();

			// The TaskID filter is applied before Async, so it is part of the remote query. Single
			// throws if an assignee's ProjectMemberID matches no fetched member or more than one.
			return _client.Query<global::EasyProjects.ClientModel.Entities.TaskAssignee>().Where(a => a.TaskID == task.TaskId).Async()
			              .Select(it => new TaskAssignee
			                            {
				                            TaskAssigneeId = it.TaskAssigneeID,
				                            TaskId = it.TaskID,
				                            ProjectMemberId = it.ProjectMemberID,
				                            WorkIsDone = it.WorkIsDone,
											Task = task,
				                            UserId = projectMembers.Single(m => m.ProjectMemberId == it.ProjectMemberID).UserId
			                            }) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.TaskAssignee> Evtalix.Services.EasyProjects.TaskService::GetAssignees(Evtalix.Model.Adapters.ITaskAdapter)' is null.");
		}

		/// <summary>
		/// Each member must actually be a ProjectMember, because the cast throws
		/// InvalidCastException for any other IUser. Assignees are posted one at a time. If one
		/// post fails, earlier ones are already stored and later ones are not attempted.
		/// </summary>
		public void AddAssignees(int id, params IUser[] members)
		{
			if (members == null)
				throw new ArgumentNullException("members", "[NullGuard] members is null.");

			var newAssignees = members.Select(m => new global::EasyProjects.ClientModel.Entities.TaskAssignee
			                                       {
				                                       TaskID = id,
				                                       ProjectMemberID = ((ProjectMember)m).ProjectMemberId,
			                                       });

			foreach (var newAssignee in newAssignees)
			{
				_client.PostAsync(newAssignee).Wait();
			}
		}

		/// <summary>
		/// Fetches every task in the project, then compares names locally with exact,
		/// case-sensitive equality. It returns the first match's ID, or 0 when no task has that
		/// name.
		/// </summary>
		public int GetTaskIdByName(int projectId, string taskName)
		{
			if (taskName == null)
				throw new ArgumentNullException("taskName", "[NullGuard] taskName is null.");

			return _client.Query<global::EasyProjects.ClientModel.Entities.Task>().Where(t => t.ProjectID == projectId).ToList()
			              .Where(t => t.Name == taskName).Select(t => t.TaskID).FirstOrDefault();
		}

	    /// <summary>
	    /// Collects all tasks in pages of 130 inside one Observable.Start action, then flattens the
	    /// finished list into a stream of single tasks.
	    /// </summary>
	    private IObservable<global::EasyProjects.ClientModel.Entities.Task> QueryTasksForSync()
	    {
	        const int take = 130;

	        var client = _client;

	        return
	            Observable.Start(() =>
	                             {
	                                 var allTasks = new List<global::EasyProjects.ClientModel.Entities.Task>();

	                                 // The int.MaxValue bound is never the real exit. The loop
	                                 // ends on the first page that is shorter than a full page.
	                                 for (int skip = 0; skip < int.MaxValue; skip+=take)
	                                 {
	                                     var beforePageCount = allTasks.Count;

	                                     var page = QueryTasksPage(client, skip, take);

	                                     allTasks.AddRange(page);

	                                     // Example with 300 tasks: pages at skip 0 and 130 add 130
	                                     // each, and skip 260 adds 40. 40 < 130 breaks, giving
	                                     // 300. With exactly 260 tasks, a third empty page is
	                                     // requested before the loop stops.
	                                     if (allTasks.Count - beforePageCount < take)
	                                         break;
	                                 }

	                                 return allTasks;
	                             })
	                      .SelectMany(o => o);
	    }

        /// <summary>
	    /// Query a page from EasyProjects based on passed parameters
	    /// </summary>
	    private IEnumerable<global::EasyProjects.ClientModel.Entities.Task> QueryTasksPage(IEasyProjectsClient client, int skip, int take)
	    {
	        var isDisplayCompletedProjects = _settings.IsDisplayCompletedProjects;

	        // Builds one page query. Ordering by TaskID keeps Skip and Take stable across
	        // requests, so consecutive pages neither overlap nor leave gaps.
	        IQueryable<global::EasyProjects.ClientModel.Entities.Task> query = client.Query<global::EasyProjects.ClientModel.Entities.Task>();

	        // When completed tasks are hidden, the filter uses the status's TreatAsCompleted flag
	        // through the TaskStatus navigation, inside the remote query.
	        if (!_settings.IsDisplayCompletedTasks)
	        {
	            // Exclude completed tasks
	            query = query.Where(task => task.TaskStatus.TreatAsCompleted == false);
	        }

	        return
	            query.OrderBy(t => t.TaskID)
	                 .Skip(skip)
	                 .Take(take);
        }

		/// <summary>
		/// Reuses the full GetTasks join with a task ID. The result holds that one task, enriched
		/// the same way as in All.
		/// </summary>
		public IObservable<Task> Get(int id)
		{
            return GetTasks(null, id) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.Task> Evtalix.Services.EasyProjects.TaskService::Get(System.Int32)' is null.");
		}

		/// <summary>
		/// Returns every task that passes the settings filters, with names for project, parent,
		/// status, priority and type filled in.
		/// </summary>
		public IObservable<Task> All()
		{
		    return GetTasks() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.Task> Evtalix.Services.EasyProjects.TaskService::All()' is null.");
		}

		/// <summary>
		/// Query tasks from EasyProjects filtered by passed parameters.
		/// </summary>
		public IObservable<Task> GetTasks(DateTime? from = default(DateTime?), int? taskId = default(int?))
		{
		    var stopWatch = Stopwatch.StartNew();

		    var client = _client;
		    // The nullable ID is copied to a plain int for use inside the query predicate. The -1
		    // value only appears when taskId is null, and in that case the predicate that uses it
		    // is never built.
		    var taskIdIfNotNull = taskId ?? -1;

		    // Without an ID, tasks come from the paged sync query, which honours the
		    // completed-task setting. With an ID, a single task is fetched directly.
		    var allTasksQuery =
                taskId == null ?
		            QueryTasksForSync() : 
                        client.GetAsync<global::EasyProjects.ClientModel.Entities.Task>((int) taskId);

		    // Task-list rows supply status flags, type and priority names, and the assignee flag.
		    // Without an ID every row is fetched, with no completed-task filter.
		    var allTasksListQuery =
            taskId != null ?
		            client.Query<global::EasyProjects.ClientModel.Entities.APITaskList>().Where(task => task.Task_TaskID == taskIdIfNotNull).Async() :
                        client.Query<global::EasyProjects.ClientModel.Entities.APITaskList>().Async();

		    // For a single task the project names start empty and are replaced inside the join
		    // with that task's project. Otherwise all projects are loaded once.
		    var projectNames = taskId != null
		        ? Observable.Empty<ProjectNames>()
		        : _connection.Projects.GetProjects();

		    var allTaskStatusesQuery =
		        client.Query<TaskStatus>().Async();


		    // Each source is reduced to one value: a list or a dictionary keyed by ID. The join
		    // pattern then fires once, when all four have produced. A duplicate key in any
		    // ToDictionary makes the joined result fail.
		    var rule = allTasksQuery.ToList()
		                            .And(allTasksListQuery.ToDictionary(t => t.Task_TaskID)
		                                                  )
		                            .And(projectNames.ToDictionary(o => o.ProjectId))
		                            .And(allTaskStatusesQuery.ToDictionary(o => o.TaskStatusID));

		    var matches = rule.Then((tasks, taskList, allProjectNames, taskStatuses) =>
		                            tasks.Select(t =>
		                            {
		                                // Single-task case: the task-list dictionary holds only
		                                // that task's row, so a missing parent row is fetched with
		                                // a blocking query and added before lookup.
		                                if (taskId != null)
		                                {
		                                    if (t.ParentID != null)
		                                    {
		                                        if (!taskList.ContainsKey((int) t.ParentID))
		                                        {
		                                            taskList.Add((int) t.ParentID,
		                                                         client.Query<global::EasyProjects.ClientModel.Entities.APITaskList>()
		                                                               .Where(task => task.Task_TaskID == (int) t.ParentID)
		                                                               .Async().Wait());
		                                        }
		                                    }

		                                    // Blocks to load just this task's project and replaces
		                                    // the empty project dictionary passed by the join.
		                                    allProjectNames = _connection.Projects.GetProject(t.ProjectID).ToDictionary(o => o.ProjectId).Wait();
		                                }

                                        // Each dictionary indexer throws KeyNotFoundException if
                                        // the task's parent, task-list row, project or status is
                                        // missing from the fetched data. The parent stays null
                                        // only when ParentID is null.
                                        return new
		                                       {
		                                           task = t,
                                                   parent = t.ParentID != null ? taskList[(int) t.ParentID] : null,
		                                           taskListData = taskList[t.TaskID],
		                                           projectName = allProjectNames[t.ProjectID],
		                                           taskStatus = taskStatuses[t.TaskStatusID]
		                                       };

		                            })
		                            .ToObservable());

		    // When yields a single observable of per-task observables, and Concat flattens it into
		    // one stream of joined items.
		    var allTasks =
		        Observable.When(matches).Concat();

		    // Example: with the days setting at 30, the cut-off is midnight 30 days before today.
		    // A task is kept if it was modified at or after that moment, or if its status isn't
		    // treated as completed. Tasks with no modification date and a completed status are
		    // dropped.
		    if (_settings.IsDontImportTasksEndedAgo)
		    {
		        var dFilter = System.DateTime.Today.AddDays(-_settings.DontImportTasksEndedDaysAgo);
		        allTasks = allTasks.Where(task => (task.task.LastModificationDate >= dFilter) || 
                                                    !task.taskListData.TaskStatus_TreatAsCompleted);
		    }

		    // Builds the model from the joined item. Names come from the task-list row, the status
		    // and the project. ParentName is empty when there is no parent, and CanEdit and
		    // CanDelete are always true here.
		    var result =
		        allTasks.Select(taskItem => new Task
		                                             {
		                                                 TaskId = taskItem.task.TaskID,
		                                                 Name = taskItem.task.Name,
		                                                 Description = taskItem.task.Description,
		                                                 TaskTypeId = taskItem.task.TaskTypeID,
		                                                 TaskTypeName = taskItem.taskListData.TaskType_Name,
		                                                 ParentId = taskItem.task.ParentID,
		                                                 ParentName = taskItem.parent != null ? taskItem.parent.Task_Name : string.Empty,
		                                                 ProjectId = taskItem.task.ProjectID,
		                                                 ProjectName = taskItem.projectName.Name,
		                                                 TaskStatusId = taskItem.task.TaskStatusID,
		                                                 TaskStatusName = taskItem.taskStatus.Name,
		                                                 TaskStatusTreatAsCompleted = taskItem.taskStatus.TreatAsCompleted,
		                                                 TaskStatusTreatAsHold = taskItem.taskStatus.TreatAsHold,
		                                                 PriorityId = taskItem.task.PriorityID,
		                                                 PriorityName = taskItem.taskListData.TaskPriority_Name,
		                                                 CategoryId = taskItem.task.CategoryID,
		                                                 CreatorId = taskItem.task.CreatorID,
		                                                 Progress = taskItem.task.Progress,
		                                                 Approved = taskItem.task.Approved,
		                                                 EstimatedHours = taskItem.task.EstimatedHours,
		                                                 Duration = taskItem.task.Duration,
		                                                 HoursLeft = taskItem.task.HoursLeft,
		                                                 StartDate = taskItem.task.StartDate,
		                                                 EndDate = taskItem.task.EndDate,
		                                                 IsEndDateSelected = taskItem.task.IsEndDateSelected,
		                                                 ActualCompletionDate = taskItem.task.ActualCompletionDate,
		                                                 CreationDate = taskItem.task.CreationDate,
		                                                 FixedDate = taskItem.task.FixedDate,
		                                                 LastModificationDate = taskItem.task.LastModificationDate,
		                                                 WBSNumber = taskItem.task.WBSNumber,
		                                                 CanEdit = true,
		                                                 CanDelete = true,
		                                                 CanCreateTimeEntries = taskItem.task.CanCreateTimeEntries,
		                                                 CustomFields = taskItem.task.CustomFields.Select(
		                                                     it => new CustomFieldValuePair
		                                                           {
		                                                               Field = new CustomField
		                                                                       {
		                                                                           FieldId = it.Field.FieldID,
		                                                                           FieldName = it.Field.Alias,
		                                                                           DisplayName = it.Field.Title
		                                                                       },
		                                                               Value = (it.Value ?? string.Empty).ToString()
		                                                           })
		                                                                                 .ToList(),
		                                                 HomePageTab = GetTaskTab(taskItem.task, taskItem.taskListData)
		                                             });


		    // The elapsed time covers only the code run in this method up to this point. Work done
		    // later on subscription or on other threads is not included.
		    stopWatch.Stop();
		    var ts = stopWatch.ElapsedMilliseconds;

		    Debug.WriteLine("TaskService.GetTasks " + ts + "ms");

		    return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.Task> Evtalix.Services.EasyProjects.TaskService::GetTasks(System.Nullable`1<System.DateTime>,System.Nullable`1<System.Int32>)' is null.");
		}

		/// <summary>
		/// Lists the project's tasks as ID and name pairs, sorted by name, for choosing a parent.
		/// Completed tasks are excluded in the remote query when the settings hide them.
		/// </summary>
		public IObservable<TaskNames> GetParentTasksAsync(int projectId)
		{
			var client = _client;

			var query = client.Query<global::EasyProjects.ClientModel.Entities.APITaskList>()
			                  .Where(t => t.Task_ProjectID == projectId);

			if (!_settings.IsDisplayCompletedTasks)
			{
				query = query.Where(t => !t.TaskStatus_TreatAsCompleted);
			}

			return query.OrderBy(o => o.Task_Name)
			            .Async()
			            .Select(t => new TaskNames
			                         {Task_TaskID = t.Task_TaskID, Task_Name = t.Task_Name}) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.TaskNames> Evtalix.Services.EasyProjects.TaskService::GetParentTasksAsync(System.Int32)' is null.");
		}

		/// <summary>
		/// Fetches all of the task's time entries ordered by date. The date filters come after
		/// Async, so they run on the received entries, not in the remote query.
		/// </summary>
		public IObservable<TimeEntry> GetTimeLogs(DateTime? from, DateTime? to, int taskId)
		{
			var client = _client;

			var entries = client.Query<global::EasyProjects.ClientModel.Entities.TimeEntry>().Where(t => t.TaskID == taskId)
			                    .OrderBy(o => o.EntryDate)
			                    .Async();

			// Both bounds are truncated to midnight. An entry on the 'to' day passes only if its
			// EntryDate is no later than that midnight.
			if (from != null)
				entries = entries.Where(t => t.EntryDate >= from.Value.Date);

			if (to != null)
				entries = entries.Where(t => t.EntryDate <= to.Value.Date);

			return entries.Select(t => new TimeEntry
			                           {
				                           TimeEntryId = t.TimeEntryID,
				                           EntryDate = t.EntryDate,
				                           Description = t.Description,
				                           Billable = t.Billable,
				                           Duration = t.Duration,
				                           TaskId = t.TaskID,
				                           UserId = t.UserID,
				                           CanEditEntity = t.CanEdit
			                           }) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.TimeEntry> Evtalix.Services.EasyProjects.TaskService::GetTimeLogs(System.Nullable`1<System.DateTime>,System.Nullable`1<System.DateTime>,System.Int32)' is null.");
		}

		/// <summary>
		/// Same mapping and date filtering as the per-task overload, but over every time entry the
		/// query returns, with no task filter. All entries are received before the dates are
		/// checked.
		/// </summary>
		public IObservable<TimeEntry> GetTimeLogs(DateTime? from, DateTime? to)
		{
			var stopWatch = Stopwatch.StartNew();

			var client = _client;

			var entries = client.Query<global::EasyProjects.ClientModel.Entities.TimeEntry>()
			                    .OrderBy(o => o.EntryDate)
			                    .Async();

			if (from != null)
				entries = entries.Where(t => t.EntryDate >= from.Value.Date);

			if (to != null)
				entries = entries.Where(t => t.EntryDate <= to.Value.Date);

			var result = entries.Select(t => new TimeEntry
			                                 {
				                                 TimeEntryId = t.TimeEntryID,
				                                 EntryDate = t.EntryDate,
				                                 Description = t.Description,
				                                 Billable = t.Billable,
				                                 Duration = t.Duration,
				                                 TaskId = t.TaskID,
				                                 UserId = t.UserID,
				                                 CanEditEntity = t.CanEdit
			                                 });

			stopWatch.Stop();
			var ts = stopWatch.ElapsedMilliseconds;
			Debug.WriteLine("TaskService.GetTimeLogs " + ts + "ms");

			return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.TimeEntry> Evtalix.Services.EasyProjects.TaskService::GetTimeLogs(System.Nullable`1<System.DateTime>,System.Nullable`1<System.DateTime>)' is null.");
		}

		/// <summary>
		/// Completed-status tasks go to RecentlyCompleted. Any task whose IsCurrentUserAssignee
		/// isn't exactly 1 also lands in RecentlyCompleted, and only remaining tasks assigned to
		/// the current user go to MyTasks.
		/// </summary>
		private HomePageTab GetTaskTab(global::EasyProjects.ClientModel.Entities.Task task, global::EasyProjects.ClientModel.Entities.APITaskList taskListData)
		{
			if (taskListData.TaskStatus_TreatAsCompleted)
				return HomePageTab.RecentlyCompleted;

			if (taskListData.IsCurrentUserAssignee != 1)
				return HomePageTab.RecentlyCompleted;

			return HomePageTab.MyTasks;
		}

		/// <summary>
		/// Maps each model entry to an API entity and posts them one by one, blocking on each. The
		/// lazy Select is enumerated once by the loop, and a failure stops the remaining posts
		/// after earlier ones were stored.
		/// </summary>
		public void PostTimeLogs(params TimeEntry[] timeEntries)
		{
			if (timeEntries == null)
				throw new ArgumentNullException("timeEntries", "[NullGuard] timeEntries is null.");

			var newEntries = timeEntries.Select(t => new global::EasyProjects.ClientModel.Entities.TimeEntry
			                                         {
				                                         TaskID = t.TaskId,
				                                         Description = t.Description,
				                                         Duration = t.Duration,
				                                         Billable = t.Billable,
				                                         EntryDate = t.EntryDate,
				                                         UserID = t.UserId
			                                         });

			foreach (var newEntry in newEntries)
			{
				_client.PostAsync(newEntry).Wait();
			}
		}

		public IObservable<IPost> GetPosts(int id)
		{
			try
			{
				// Messages come first and attachments after, because Concat subscribes to the
				// attachment query only once the messages complete. Each item's author is then
				// loaded with a blocking user lookup.
				var result =
					_client
					    .Query<global::EasyProjects.ClientModel.Entities.Message>().Where(m => m.TaskID == id).Async()
					    .Select(m => new Model.Message
					                 {
						                 MessageId = m.MessageID,
						                 MessageText = m.MessageText,
						                 ProjectId = m.ProjectID,
						                 UserId = m.UserID,
						                 PostDate = m.PostDate
					                 })
					    .Cast<IPost>()
					    .Concat(_client.Query<global::EasyProjects.ClientModel.Entities.TaskAttachment>()
					                   .Where(t => t.TaskID == id).Async()
					                   .Select(a => new TaskAttachment
					                                {
						                                TaskAttachmentId = a.TaskAttachmentID,
						                                Description = a.Description,
						                                ProjectId = a.ProjectID,
						                                PostDate = a.UploadDate,
						                                UserId = a.UserID,
						                                FileType = a.FileType,
						                                FileName = a.FileName,
						                                FileLength = a.FileLength,
						                                FileContents = a.FileContents
					                                }))
					    .Do(message => message.User = _connection.Users
					                                             .Get(message.UserId).Wait());

				return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.IPost> Evtalix.Services.EasyProjects.TaskService::GetPosts(System.Int32)' is null.");
			}
			catch (Exception e)
			{
                Logger.ErrorException(e.Message, e);
				return Observable.Throw<IPost>(e);
			}
		}

		/// <summary>
		/// A post is deleted according to its runtime type, attachment or message. A post that is
		/// neither leaves this method without any request.
		/// </summary>
		public void DeletePost(IPost post)
		{
			if (post == null)
				throw new ArgumentNullException("post", "[NullGuard] post is null.");

			var attachment = post as TaskAttachment;
			var message = post as Model.Message;

			if (attachment != null)
			{
				_client.DeleteAsync<global::EasyProjects.ClientModel.Entities.TaskAttachment>(Convert.ToString(attachment.TaskAttachmentId)).Wait();
			}

			if (message != null)
			{
				_client.DeleteAsync<global::EasyProjects.ClientModel.Entities.Message>(Convert.ToString(message.MessageId)).Wait();
			}
		}

		/// <summary>
		/// Creates the message as the current user, stamped with local time, and blocks until the
		/// server returns it. Single throws if the post yields no item or more than one.
		/// </summary>
		public IPost PostMessage(int id, string text)
		{
			if (text == null)
				throw new ArgumentNullException("text", "[NullGuard] text is null.");

			var newEntity = new global::EasyProjects.ClientModel.Entities.Message
			                {
				                PostDate = DateTime.Now,
				                MessageText = text,
				                TaskID = id,
				                UserID = _connection.CurrentUser.UserId
			                };

			var success =
				_client.PostAsync(newEntity)
				       .Select(m => new Model.Message
				                    {
					                    MessageId = m.MessageID,
					                    MessageText = m.MessageText,
					                    ProjectId = m.ProjectID,
					                    UserId = m.UserID,
					                    PostDate = m.PostDate
				                    }).Single();

			// The author is set from the connection rather than fetched, since the message was
			// just posted by the current user.
			success.User = _connection.CurrentUser;

			return success ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.Model.IPost Evtalix.Services.EasyProjects.TaskService::PostMessage(System.Int32,System.String)' is null.");
		}
	}
}
