using System;
using System.Collections.Generic;
using System.ComponentModel;
using ReactiveUI;

namespace Evtalix.Model.Adapters
{
    /// <summary>
    /// In addition to IEntityAdapter provides a set of Tasks specific properties
    /// </summary>
    public interface ITaskAdapter : IEntityAdapter, IDataErrorInfo
    {
        #region Id
        /// <summary>
        /// OLD Description
        /// </summary>
        string Name { get; set; }

        string Description { get; set; }

        /// <summary>
        /// OLD PercentComplete
        /// </summary>
        int Progress { get; set; }

        DateTime? ActualCompletionDate { get; set; }

        /// <summary>
        /// OLD StartDate
        /// </summary>
        DateTime? StartDate { get; set; }

        /// <summary>
        /// OLD DueDate
        /// </summary>
        DateTime? EndDate { get; set; }

        decimal? EstimatedHours { get; set; }

        /// <summary>
        /// OLD Complete
        /// </summary>
        bool TaskStatusTreatAsCompleted { get; set; }

        /// <summary>
        /// OLD NWHold
        /// </summary>
        bool TaskStatusTreatAsHold { get; set; }

        /// <summary>
        /// OLD MatterID
        /// </summary>
        int TaskId { get; set; }

        /// <summary>
        /// OLD ClientMatterID
        /// </summary>
        int ProjectId { get; set; }

        /// <summary>
        /// OLD -
        /// </summary>
        string ProjectName { get; set; }

        /// <summary>
        /// OLD NWId
        /// </summary>
        string TaskStatusName { get; set; }

        /// <summary>
        /// OLD NWId
        /// </summary>
        int TaskStatusId { get; set; }

        /// <summary>
        /// OLD PriorityText
        /// </summary>
        string PriorityName { get; set; }
        
        /// <summary>
        /// OLD Priority, Priority2
        /// </summary>
        int PriorityId { get; set; }

        /// <summary>
        /// OLD TaskActivityID
        /// </summary>
        int TaskTypeId { get; set; }

        /// <summary>
        /// OLD TaskActivityText
        /// </summary>
        string TaskTypeName { get; set; }
        
        /// <summary>
        /// OLD ParentTaskID
        /// </summary>
        int? ParentId { get; set; }

        /// <summary>
        /// OLD LinkedToName
        /// </summary>
        string ParentName { get; set; }


        /// <summary>
        /// Read-only reference; callers change the list's contents rather than replacing it.
        /// </summary>
        IList<IAttachmentAdapter> Attachments { get; }

        #endregion

        /// <summary>
        /// Forwards Exception to Changeset of Sync Process
        /// </summary>
        void ThrowException(Exception exception);


        /// <summary>
        /// Resets errors that ThrowException recorded.
        /// </summary>
        void ClearErrors();

        /// <summary>
        /// Subscribe to handle writing of entity to XTModel
        /// </summary>
        event EventHandler Write;
        /// <summary>
        /// Raised after Write.
        /// </summary>
        event EventHandler AfterWrite;
    }
}
