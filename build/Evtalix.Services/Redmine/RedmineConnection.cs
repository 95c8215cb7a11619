/*
 * Implements the IConnection contract for a Redmine backend by passing each call on to the service
 * members Projects, Tasks, TasksDetails, AccountInfo, Attachments, RedmineUp and Cache. Methods
 * that return project name records read full projects first and turn each one into ProjectNames
 * with MapFrom. Calls that take string keys turn them into ids with ToId before reaching the task
 * services. Two getters take no argument and read the activityId or projectId held by this
 * instance instead.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Redmine.Services;
using IdExtensions = Evtalix.Services.IdExtensions;
using System.Linq;
using System.Collections.Generic;
using Task = System.Threading.Tasks.Task;













namespace Evtalix.Services.Redmine
{
	public partial class RedmineConnection : ConnectionBase, IConnection
	{
		#region Implementation of IConnection


		/// <summary>
		/// Awaits the project sequence from Projects.All and copies it into a list, so callers get
		/// an IList.
		/// </summary>
		public async Task<IList<Project>> GetProjects()
		{
			return (await Projects.All()).ToList();
		}

		public async Task<ProjectNames> GetProjectName(string key)
		{
			return Model.ProjectNames.MapFrom(await Projects.Get(key));
		}

		/// <summary>
		/// Each project from Projects.All becomes one ProjectNames entry through MapFrom.
		/// </summary>
		public async Task<IList<ProjectNames>> GetAllProjects()
		{
			return (await Projects.All()).Select(x => Model.ProjectNames.MapFrom(x)).ToList();
		}

		public async Task<IList<Activity>> GetActivities()
		{
			return (await Tasks.GetTasks()).ToList();
		}

		public Task InsertNewActivity(Activity x) => Tasks.Insert(x, null, null);

		public Task<ProjectNames> GetProjectByName(string n) => Cache.ProjectsNames.GetByName(n);

		public Task<Priority> GetPriorityByName(Priorities priorities) => TasksDetails.GetPriority(priorities);

		/// <summary>
		/// With no parameter, the lookup depends on this instance's activityId having been set
		/// first; it is turned into an id with ToId.
		/// </summary>
		public Task<ActivityDetails> GetActivityDetailsById() => TasksDetails.GetActivityDetails(activityId.ToId());

		public Task<IList<User>> GetUsers() => AccountInfo.GetUsers();

		public Task DeleteMessage(Message x) => Tasks.DeleteMessage(x);

		public Task DeleteAttachment(Attachment attachment) => Attachments.Delete(attachment);

		/// <summary>
		/// Reads the instance's projectId, while GetProjectDetailsWithProjectId on the next member
		/// takes the id as a parameter instead.
		/// </summary>
		public Task<ProjectDetails> GetProjectDetailsById() => GetProjectDetailsAsync(projectId);

		public Task<ProjectDetails> GetProjectDetailsWithProjectId(string projectId) => GetProjectDetailsAsync(projectId);

		public Task DeleteProjectMember(ProjectMember x) => Projects.DeleteMember(x);

		public Task DeleteProjectMessage(Message x) => Projects.DeleteMessage(x);

		public Task DeleteProjectAttachment(Attachment attachment) => Attachments.Delete(attachment);

		public Task DeleteActivity(Activity x) => Tasks.DeleteActivity(x);

		public Task<ActivityDetails> GetActivityDetails(string activityId) => TasksDetails.GetActivityDetails(activityId.ToId());

		public Task DeleteActivityMessage(Message x) => Tasks.DeleteMessage(x);

		public Task<Checklist> UpdateCheckList(Checklist x) => RedmineUp.UpdateChecklist(x);

		public Task DeleteCheckList(Checklist x) => RedmineUp.DeleteChecklist(x);

		public Task DeleteChecklistAttachment(Attachment x) => Attachments.Delete(x);

		public Task DeleteTimeLog(TimeEntry x) => Tasks.DeleteTimeLog(x);

		public Task<IList<User>> GetAllUsers() => AccountInfo.GetUsers();

		public Task<Activity> GetActivityById(string act) => TasksDetails.GetActivity(act.ToId());

		public Task InsertActivity(Activity activity) => Tasks.Insert(activity, null, null);

		public async Task<IList<TaskNames>> GetAllTasks()
		{
			// Passes false to GetTaskNames and returns that call's list as is.
			var names = await Tasks.GetTaskNames(false);
			return names;
		}

		public async Task<TaskNames> GetTaskNames(string key)
		{
			// The static call goes through the IdExtensions alias, so it always uses
			// Evtalix.Services.IdExtensions even if another ToId extension is in scope.
			var names = await Tasks.GetTaskName(IdExtensions.ToId(key));
			return names;
		}

		public async Task<IList<ProjectNames>> GetAllProjectNames()
		{
			// Passes the MapFrom method group to Select, which gives the same mapping as the
			// lambda in GetAllProjects.
			var projects = (await Projects.All()).Select(ProjectNames.MapFrom);
			return projects.ToList();
		}

		public async Task<ProjectNames> GetProjectNames(string key)
		{
			return ProjectNames.MapFrom(await Projects.Get(key));
		}

		public Task<Project> GetProject(string key)
		{
			return Projects.Get(key);
		}

		public Task<Tuple<IList<Activity>, DateTime?>> GetUpdatedActivities(DateTime? time)
		{
			// Hands back the service's tuple unchanged: the modified activities and a nullable
			// DateTime.
			return Tasks.GetTasksModifiedFromSkipTop(time);
		}

		public Task<Tuple<IList<Activity>, DateTime?>> GetActivitesUpdated(Tuple<DateTime?, Query> p)
		{
			// Unpacks the pair, passing Item1 as the time and Item2 as the Query to the same
			// service call.
			return Tasks.GetTasksModifiedFromSkipTop(p.Item1, p.Item2);
		}

		/// <summary>
		/// Passes null for both arguments and keeps only each field's Metadata.
		/// </summary>
		public async Task<IList<CustomFieldMetadata>> GetCustomFields() => (await Tasks.GeIssueCustomFields(null, null)).Select(x => x.Metadata).ToList();
		#endregion
	}
}
