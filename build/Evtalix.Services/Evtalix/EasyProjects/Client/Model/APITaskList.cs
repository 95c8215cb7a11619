using System;

namespace Evtalix.EasyProjects.Client.Model
{
	/// <summary>
	/// One row of the activity list view (views/activitylist): the task's own fields prefixed
	/// Task_, the names of its status, type, priority and category, and values for the caller.
	/// IsCurrentUserAssignee is 1 when the caller is an assignee.
	/// </summary>
	public class APITaskList
	{
		public int Task_TaskID { get; set; }

		public string Task_Name { get; set; }

		public int Task_ProjectID { get; set; }

		public int? Task_ParentID { get; set; }

		public int Task_PriorityID { get; set; }

		public int Task_TaskStatusID { get; set; }

		public int Task_TaskTypeID { get; set; }

		public int? Task_CategoryID { get; set; }

		public int Task_Progress { get; set; }

		public bool? Task_Approved { get; set; }

		public bool? Task_IsMilestone { get; set; }

		public decimal? Task_EstimatedHours { get; set; }

		public int? Task_Duration { get; set; }

		public decimal? Task_HoursLeft { get; set; }

		public DateTime? Task_StartDate { get; set; }

		public DateTime? Task_EndDate { get; set; }

		public bool? Task_IsEndDateSelected { get; set; }

		public DateTime? Task_ActualCompletionDate { get; set; }

		public DateTime? Task_CreationDate { get; set; }

		public DateTime? Task_FixedDate { get; set; }

		public int Project_ProjectStatusID { get; set; }

		public string TaskPriority_Name { get; set; }

		public string TaskType_Name { get; set; }

		public string TaskStatus_Name { get; set; }

		public bool TaskStatus_TreatAsCompleted { get; set; }

		public string Category_Name { get; set; }

		public int TaskCreatorUser_UserID { get; set; }

		public decimal? TaskAggregatedValues_ActualHours { get; set; }

		public decimal? TaskAggregatedValues_ChildsEstimatedHours { get; set; }

		/// <summary>
		/// The assignees' names, one a line.
		/// </summary>
		public string Assignees { get; set; }

		public int? IsCurrentUserAssignee { get; set; }

		public bool IsProjectMember { get; set; }

		public bool CanEdit { get; set; }

		public bool CanDelete { get; set; }

		public bool CanCreateTimeEntries { get; set; }

		public bool CanViewMembersAndAssignees { get; set; }
	}

	/// <summary>
	/// One row of the project names view (views/projectnameslist).
	/// </summary>
	public class APIProjectNamesList
	{
		public int Project_ProjectID { get; set; }

		public string Project_Name { get; set; }
	}
}
