/*
 * Task contract on the common entity adapter, adding a last-modification timestamp. Dates and hour
 * figures are nullable, so an unset value stays distinct from zero. Parent, priority, status, type
 * and project each appear as an id paired with a display name. Assignees are a list of strings,
 * and FolderPath is read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Evtalix.Model.Adapters
{
	public interface ITaskAdapter : IEntityAdapter, INotifyPropertyChanged, IDisposable, IAdapterHasLastModificationDate
	{
		DateTime? ActualCompletionDate { get; set; }
		string Description { get; set; }
		DateTime? EndDate { get; set; }
		decimal? HoursLeft { get; set; }
		decimal? EstimatedHours { get; set; }
		decimal? ChildsEstimatedHours { get; set; }
		bool IsPrivate { get; set; }
		decimal? ActualHours { get; set; }
		string Name { get; set; }
		int? ParentId { get; set; }
		string ParentName { get; set; }
		int PriorityId { get; set; }
		string PriorityName { get; set; }
		int Progress { get; set; }
		int ProjectId { get; set; }
		string ProjectName { get; set; }
		DateTime? StartDate { get; set; }
		int TaskId { get; set; }
		int TaskStatusId { get; set; }
		string TaskStatusName { get; set; }
		bool TaskStatusCompleted { get; set; }
		bool TaskStatusDeferred { get; set; }
		int TaskTypeId { get; set; }
		string TaskTypeName { get; set; }
		string CreatorName { get; set; }
		string CategoryName { get; set; }
		IList<string> Assignees { get; set; }
		string FolderPath { get; }
		string TaskVersionName { get; set; }
		/// <summary>
		/// Nullable, so an unknown billed state is kept apart from false.
		/// </summary>
		bool? TaskBilled { get; set; }
		bool IsMilestone { get; set; }
		string TaskKey { get; set; }
	}
}
