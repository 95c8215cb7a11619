using System;
using System.Collections.Generic;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// Base for tasks that implements the sync adapter contract; subclasses supply the data
    /// properties.
    /// </summary>
    public abstract class TaskModelAdapter : EntityBase
    {
        private string _entryId;
        private bool _unRead;
        private string _error;
        private IList<IAttachmentAdapter> _attachments;

        #region Properties

        #region Id

        /// <summary>
        /// OLD Description
        /// </summary>
        public abstract string Description { get; set; }


        /// <summary>
        /// OLD PercentComplete
        /// </summary>
        public abstract int Progress { get; set; }


        public abstract DateTime? ActualCompletionDate { get; set; }

        /// <summary>
        /// Start Date
        /// </summary>
        public abstract DateTime? StartDate { get; set; }

        /// <summary>
        /// OLD DueDate
        /// </summary>
        public abstract DateTime? EndDate { get; set; }

        public abstract decimal? EstimatedHours { get; set; }

        /// <summary>
        /// OLD Complete
        /// </summary>
        public abstract bool TaskStatusTreatAsCompleted { get; set; }

        /// <summary>
        /// OLD NWHold
        /// </summary>
        public abstract bool TaskStatusTreatAsHold { get; set; }

        /// <summary>
        /// OLD MatterID
        /// </summary>
        public abstract int TaskId { get; set; }

        /// <summary>
        /// OLD ClientMatterID
        /// </summary>
        public abstract int ProjectId { get; set; }

        /// <summary>
        /// OLD -
        /// </summary>
        public abstract string ProjectName { get; set; }

        /// <summary>
        /// OLD NWId
        /// </summary>
        public abstract string TaskStatusName { get; set; }

        /// <summary>
        /// OLD NWId
        /// </summary>
        public abstract int TaskStatusId { get; set; }

        /// <summary>
        /// OLD PriorityText
        /// </summary>
        public abstract string PriorityName { get; set; }

        /// <summary>
        /// OLD Priority, Priority2
        /// </summary>
        public abstract int PriorityId { get; set; }

        /// <summary>
        /// OLD TaskActivityID
        /// </summary>
        public abstract int TaskTypeId { get; set; }

        /// <summary>
        /// OLD TaskActivityText
        /// </summary>
        public abstract string TaskTypeName { get; set; }

        /// <summary>
        /// OLD ParentTaskID
        /// </summary>
        public abstract int? ParentId { get; set; }

        /// <summary>
        /// OLD LinkedToName
        /// </summary>
        public abstract string ParentName { get; set; }

        #endregion

        /// <summary>
        /// EntryID is much safer than Id, since Id for newly-created Item is 0.
        /// </summary>
        public string EntryID
        {
            // The setter is private and nothing here assigns it, so it stays null unless a
            // subclass or reflection sets it.
            get { return _entryId; }
            private set
            {
                if (string.Equals(_entryId, value, StringComparison.Ordinal))
                    return;

                _entryId = value;
                raisePropertyChanged(nameof(EntryID));
            }
        }

        public bool UnRead
        {
            get { return _unRead; }
            set
            {
                if (_unRead == value)
                    return;

                _unRead = value;
                raisePropertyChanged(nameof(UnRead));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The name the task setters call to raise PropertyChanged; it forwards to
        /// NotifyOfPropertyChange, which drops the notice while IsNotifying is off.
        /// </summary>
        protected void raisePropertyChanged(string propertyName) => NotifyOfPropertyChange(propertyName);

        /// <summary>
        /// Dispose, Save, Display and SafeDelete all do nothing here, so calling them has no remote
        /// effect.
        /// </summary>
        public void Dispose()
        {
        }

        public void Save()
        {
        }

        public void Display()
        {

        }

        public void SafeDelete()
        {
        }

        #endregion

        #region ITaskAdapter impl

        /// <summary>
        /// IDataErrorInfo indexer; it always returns an empty string, so no column ever reports an
        /// error.
        /// </summary>
        public string this[string columnName] { get { return string.Empty; } }

        /// <summary>
        /// The setter is private and never called here, so Error stays null.
        /// </summary>
        public string Error
        {
            get { return _error; }
            private set
            {
                if (string.Equals(_error, value, StringComparison.Ordinal))
                    return;

                _error = value;
                raisePropertyChanged(nameof(Error));
            }
        }

        public IList<IAttachmentAdapter> Attachments
        {
            // Created lazily on first read, so callers never get null and can add to it straight
            // away.
            get { return _attachments ?? (_attachments = new List<IAttachmentAdapter>()); }
            private set
            {
                // Reference check: assigning the same list instance again raises no notification.
                if (ReferenceEquals(_attachments, value))
                    return;

                _attachments = value;
                raisePropertyChanged(nameof(Attachments));
            }
        }

        /// <summary>
        /// Does nothing here, so exceptions passed in are dropped silently.
        /// </summary>
        public void ThrowException(Exception exception)
        {

        }

        public void ClearErrors()
        {

        }

        public event EventHandler Write;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnWrite()
        {
            var handler = Write;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler AfterWrite;
        protected virtual void OnAfterWrite()
        {
            var handler = AfterWrite;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
