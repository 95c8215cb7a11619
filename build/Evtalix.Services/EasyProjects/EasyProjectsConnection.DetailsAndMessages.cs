/*
 * Builds the detail objects behind project and activity screens, and loads discussion messages
 * from the EasyProjects client. Each detail object pairs the loaded or new entity with delegates
 * such as All, Add, Insert and Delete, which call other connection methods only when invoked and
 * act on the captured instance. For a new activity, change handlers on task type, project and
 * billing type keep the status list, task types, categories, custom-field visibility and the
 * Billed flag in step. Message queries exclude null and empty text. FillMessagesModel then adds
 * user, task, project and priority names, dropping any message whose task or project is not found
 * in the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.EasyProjects.Client;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Infrastructure;
using Evtalix.Model.Enums;
using EpAttachment = Evtalix.EasyProjects.Client.Model.Attachment;
using EpActivity = Evtalix.EasyProjects.Client.Model.Task;
using EpMessage = Evtalix.EasyProjects.Client.Model.Message;
using EpPortfolio = Evtalix.EasyProjects.Client.Model.Portfolio;
using EpPriority = Evtalix.EasyProjects.Client.Model.Priority;
using EpActivityStatus = Evtalix.EasyProjects.Client.Model.TaskStatus;
using EpProject = Evtalix.EasyProjects.Client.Model.Project;
using EpProjectStatus = Evtalix.EasyProjects.Client.Model.ProjectStatus;
using EpTimeEntry = Evtalix.EasyProjects.Client.Model.TimeEntry;
using EpUser = Evtalix.EasyProjects.Client.Model.User;
using EpActivityType = Evtalix.EasyProjects.Client.Model.TaskType;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services.EasyProjects
{
	public partial class EasyProjectsConnection : ConnectionBase, IConnection
	{
		protected async Task<ProjectDetails> GetProjectDetails(int projectId)
		{
			// Rejects an empty id before any remote call is made.
			if (projectId.IsEmptyId()) throw new ArgumentException("Id is empty", nameof(projectId));

			// The project is fetched once; the message and UpdateProject delegates capture this
			// instance, so edits made to it are what UpdateProject later sends.
			var project = await GetProject(projectId);

			// The collection delegates run on demand, but each Available list is awaited here, one
			// request after another, before the object is returned.
			return new ProjectDetails
			{
				Project = project,

				Members = new ProjectDetails.ProjectMembersData
				{
					All = () => GetMembers(projectId),
					Add = x => AddMembers(projectId, x),
					Remove = x => DeleteMember(x)
				},

				Messages = new MessagesData
				{
					All = async () => (await GetMessages(project)).ToList(),
					Post = x => PostMessage(project, x.MessageText),
					Remove = x => DeleteMessage(x)
				},

				Attachments = new SubEntityData<Attachment, Project>(project)
				{
					All = async () => await GetAttachmentsFromProject(projectId),
					Insert = async x =>
					{
						// Links the attachment to this project by its string id before inserting
						// it.
						x.ProjectId = projectId.ToStringId();
						await Insert(x);
					},
					Delete = x => Delete(x)
				},

				Tasks = new SubEntityData<Activity, Project>(project)
				{
					All = async () => await GetTasksInProject(projectId),
					Delete = x => Delete(x)
				},

				PortfoliosIsSupported = true,
				AvailablePortfolios = await GetPortfolios(),
				AvailablePriorities = await GetTaskPriorities(),
				AvailableStatuses = await GetProjectStatuses(),
				AvailableCustomers = await GetCustomers(),

				UpdateProject = async () => { await UpdateProject(project); }
			};
		}

		protected async Task<ActivityDetails> LoadDefaultNewActivity()
		{
			// New activities start today with the time stripped and are not billed.
			var activity = new Activity { IsNew = true, IsEndDateSelected = true, CanViewMembersAndAssignees = true, StartDate = DateTime.Now.Date, BillingType = BillingType.NoCharge };

			var defaultPriority = await GetDefaultPriority();

			if (defaultPriority != null)
			{
				// Fills the priority only when its name or id is still missing.
				if (string.IsNullOrWhiteSpace(activity.PriorityName) || activity.PriorityId.IsEmptyId())
				{
					activity.PriorityName = defaultPriority.Name;
					activity.PriorityId = defaultPriority.Id;
				}
			}

			// The first task type returned becomes the default; if there are none, the type stays
			// empty.
			var defaultTaskType = (await GetTaskTypes()).FirstOrDefault();

			if (defaultTaskType != null)
			{
				if (string.IsNullOrWhiteSpace(activity.TaskTypeName) || activity.TaskTypeId.IsEmptyId())
				{
					activity.TaskTypeName = defaultTaskType.Name;
					activity.TaskTypeId = defaultTaskType.Id;
				}
			}

			// The default status depends on the task type chosen above, so this step must follow
			// it.
			var defaultTaskStatus = await AccountInfo.DefaultTaskStatus(activity.TaskTypeId);

			if (defaultTaskStatus != null)
			{
				if (string.IsNullOrWhiteSpace(activity.TaskStatusName) || activity.TaskStatusId.IsEmptyId())
				{
					activity.TaskStatusName = defaultTaskStatus.Name;
					activity.TaskStatusId = defaultTaskStatus.Id;
				}
			}

			// The assignee list is empty because the activity is unsaved, while Available still
			// queries members of whatever project is set when it is called.
			var details = new ActivityDetails
			{
				IsNew = true,

				Activity = activity,

				AccountInfo = AccountInfo,

				AvailableTaskCategories = await GetTaskCategories(),
				AvailablePriorities = await GetTaskPriorities(),
				AvailableTaskStatuses = await GetTaskStatuses(activity.TaskTypeId.ToId()),
				AvailableTaskTypes = (await GetTaskTypes()).ToList(),

				HasTimeTracking = true,
				IsSingleAssigneeSupported = false,
				IsWatchersSupported = false,
				IsMultiAssigneeSupported = true,
				IsTaskTypeModifySupported = true,

				Assignees = new ActivityDetails.ActivityAssigneesData
				{
					All = () => Task.FromResult<IList<TaskAssignee>>(new List<TaskAssignee>()),
					Available = async () => (await GetAvailableMembers(activity.ProjectId.ToId())).ToList(),
					Add = x => AddAssignees(activity.Id.ToId(), activity.ProjectId.ToId(), x),
					Remove = x => DeleteAssignee(x)
				},

				Messages = new MessagesData
				{
					Post = x => PostMessage(activity, x.MessageText),
					Remove = x => DeleteMessage(x)
				},

				Attachments = new SubEntityData<Attachment, Activity>(activity)
				{
					Insert = async x =>
					{
						// Reads activity.Id when the delegate runs, not when it is built.
						x.TaskId = activity.Id;
						await Insert(x);
					},
					InsertChilds = async (id, childs) =>
					{
						// Stamps every child with the given id, then inserts them all in one call.
						childs.ForEach(x => x.TaskId = id);
						await InsertAll(childs.ToArray());
					},
					Delete = x => Delete(x)
				},

				CreateThisActivity = () => Insert(activity),

				CreateThisActivityWithAutoInserted = x => Insert(activity, x)
			};

			// Built after details because its constructor takes details, and Insert reads the
			// activity id at call time.
			details.TimeLogs = new ActivityDetails.ActivityTimeLogsData(details)
			{
				All = () => Task.FromResult<IList<TimeEntry>>(new List<TimeEntry>()),
				Insert = x => PostTimeLog(details.Activity.Id.ToId(), x),
				Delete = x => DeleteTimeLog(x)
			};

			// A task type id of zero is passed as null, which sets visibility with no type
			// selected.
			activity.CustomFields = (await GetActivityCustomFields()).Select(x => new CustomField(x)).ToList();
			UpdateCustomFieldVisibilityForTaskType(activity.CustomFields, activity.TaskTypeId.ToId() != 0 ? (TaskTypeID?)activity.TaskTypeId.ToId() : null);

			// Changing the task type reloads the statuses for that type and resets the status to
			// the type's default, overwriting any status the user picked; a type with no default
			// status keeps the current one.
			activity.IfChanged(p => p.TaskTypeId).Do(async x =>
			{
				details.AvailableTaskStatuses = await GetTaskStatuses(x.TaskTypeId.ToId());

				var defaultTastStatus = await AccountInfo.DefaultTaskStatus(x.TaskTypeId);
				if (defaultTastStatus != null)
				{
					details.Activity.TaskStatusId = defaultTastStatus.Id;
					details.Activity.TaskStatusName = defaultTastStatus.Name;
				}

				UpdateCustomFieldVisibilityForTaskType(activity.CustomFields, x.TaskTypeId.ToId() != 0 ? (TaskTypeID?)x.TaskTypeId.ToId() : null);
			});

			// A project change reloads task types and categories, then restricts custom fields by
			// the new project's portfolio.
			activity.IfChanged(p => p.ProjectId).Do(async x =>
			{
				details.AvailableTaskTypes = await GetTaskTypes();
				details.AvailableTaskCategories = await GetTaskCategories();
				var project = await GetProject(x.ProjectId.ToId());
				UpdateCustomFieldVisibilityForRestrict(activity.CustomFields, project.PortfolioId);
			});

			activity.IfChanged(p => p.BillingType).Do(x =>
			{
				// Leaving Billable clears Billed, so a non-billable activity is never marked
				// billed.
				if (x.BillingType != BillingType.Billable)
				{
					details.Activity.Billed = false;
				}
			});

			return details;
		}

		/// <summary>
		/// Creates an unsaved project with today's start date and the default status and priority,
		/// where those exist.
		/// </summary>
		protected async Task<ProjectDetails> LoadDefaultNewProject()
		{
			var projectItem = new Project { IsNew = true, StartDate = DateTime.Now.Date };

			var defaultStatus = await GetDefaultProjectStatus();

			if (defaultStatus != null && projectItem.ProjectStatusId.IsEmptyId())
			{
				projectItem.ProjectStatusId = defaultStatus.Id;
			}

			var defaultPriority = await GetDefaultPriority();

			if (defaultPriority != null && projectItem.PriorityId.IsEmptyId())
			{
				projectItem.PriorityId = defaultPriority.Id;
			}

			// Portfolios are read straight from the client and mapped here.
			var portfolios = (await Client.All<EpPortfolio>()).Select(it => new Portfolio
			{
				Id = it.PortfolioID.ToStringId(),
				Name = it.Name,
				Description = it.Description
			}).ToList();

			// Only the member Add, attachment Insert and CreateThisProject delegates are set, and
			// Messages is left empty, since nothing exists on the server yet.
			return new ProjectDetails
			{
				Project = projectItem,

				AvailablePriorities = await GetTaskPriorities(),

				PortfoliosIsSupported = true,
				AvailablePortfolios = portfolios,

				AvailableStatuses = await GetProjectStatuses(),

				AvailableCustomers = await GetCustomers(),

				Members = new ProjectDetails.ProjectMembersData
				{
					Add = x => AddMembers(projectItem.Id.ToId(), x)
				},

				Messages = new MessagesData(),

				Attachments = new SubEntityData<Attachment, Project>(projectItem)
				{
					Insert = async x =>
					{
						// projectItem.Id is read when the attachment is inserted, not when the
						// delegate is built.
						x.ProjectId = projectItem.Id;
						await Insert(x);
					}
				},

				CreateThisProject = async () => { await Insert(projectItem); },
				CanCreateNewProjects = true
			};
		}

		protected async Task<IEnumerable<ProjectMember>> GetAvailableMembers(int projectId)
		{
			// Both lists are awaited before the join.
			var users = await _users;
			var projectMembers = await GetMembers(projectId);

			// Join of all users against project members; users who are not members yield no
			// entry, and only member records are selected.
			return from usrs in users
				   join members in projectMembers
						on usrs.Id equals members.UserId.ToStringId() into ms
				   from members in ms
				   select members;
		}

		public async Task<IList<Message>> GetMessagesFromDate(DateTime fromDate)
		{
			// Null and empty message text are both excluded on the server.
			var messagesQuery = Client.Query<EpMessage>().FilterBy(x => x.MessageText, null, FilterOperator.NotEqual).FilterBy(x => x.MessageText, string.Empty, FilterOperator.NotEqual);
			// A date on or before 1 January 1900 skips the server date filter, so all messages are
			// requested.
			if (fromDate > new DateTime(1900, 1, 1))
				messagesQuery = messagesQuery.FilterBy(x => x.PostDate, fromDate, FilterOperator.GreaterOrEqual);

			// Results come back ordered by message id across pages.
			var epList = await messagesQuery.OrderBy(x => x.MessageID).ExecutePaged(true);

			// This local filter keeps only messages posted strictly after fromDate, whereas the
			// server filter is inclusive. For example, with fromDate at 10:00, a message posted at
			// exactly 10:00 is returned by the server but dropped here.
			return await FillMessagesModel(epList.Where(x=>x.PostDate > fromDate));
		}

		public async Task<IList<Message>> GetMessages(Project project)
		{
			var epList = await Client.Query<EpMessage>()
					.FilterBy(x => x.MessageText, null, FilterOperator.NotEqual)
					.FilterBy(x => x.MessageText, string.Empty, FilterOperator.NotEqual)
					.FilterByEqual(m => m.ProjectID, project.Id)
					.OrderBy(x => x.MessageID)
					.Execute();

			return await FillMessagesModel(epList);
		}

		async Task<IList<Message>> FillMessagesModel(IEnumerable<EpMessage> list)
		{
			// SingleOrDefault below throws if two users share an id, and yields a null name if
			// none match.
			var users = await EpAccount.GetUsers();
			// The projection is deferred, so it is evaluated once by the loop below.
			var modelList = list.Select(m => new Message
			{
				Id = m.MessageID.ToStringId(),
				MessageText = m.MessageText,
				ProjectId = m.ProjectID,
				TaskId = m.TaskID,
				UserId = m.UserID,
				UserName = users.SingleOrDefault(u => u.Id == m.UserID.ToStringId())?.Name,
				PostDate = m.PostDate
			});
			// Fetched once and used for every message that ends up with no priority.
			var defaultPriority = await GetDefaultPriority();
			var ret = new List<Message>();
			foreach (var message in modelList)
			{
				// For task messages, a cache miss drops the message entirely; a hit takes the
				// priority and project from the task, overriding the message's own ProjectId.
				if (message.TaskId.IsNotEmptyOrNullId())
				{
					var taskName = await Cache.ActivityNames.TryGetById(message.TaskId.Value);
					if (taskName == null)
						continue;

					message.TaskName = taskName.Name;
					message.PriorityId = taskName.PriorityId.ToStringId();
					message.PriorityName = taskName.PriorityName;
					message.TaskLink = _urlService.GetTaskUrl(message.TaskId.Value).ToString();
					message.ProjectId = taskName.ProjectId;
				}

				if (message.ProjectId.IsNotEmptyOrNullId())
				{
					// A project that is missing from the cache also drops the message, including
					// task messages whose ProjectId came from the task.
					var projectName = await Cache.ProjectsNames.TryGetById(message.ProjectId.Value);
					if (projectName == null)
						continue;

					message.ProjectName = projectName.Name;
					message.ProjectLink = _urlService.GetProjectUrl(message.ProjectId.Value).ToString();

					// With no default priority the message keeps its empty priority.
					if (message.PriorityId.IsEmptyId() && defaultPriority != null)
					{
						message.PriorityId = defaultPriority.Id;
						message.PriorityName = defaultPriority.Name;
					}
				}

				// The user name is looked up again after enrichment, with the same result as the
				// projection above.
				message.UserName = users.SingleOrDefault(u => u.Id == message.UserId.ToStringId())?.Name;

				ret.Add(message);
			}

			return ret;
		}
	}
}
