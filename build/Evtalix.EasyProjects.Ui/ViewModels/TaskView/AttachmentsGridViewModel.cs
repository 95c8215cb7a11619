/*
 * Adapts a generic attachments grid to a task: it supplies how to list, stream, delete and create
 * attachments through ActivityDetails, the cache key built from TaskId, and whether the task
 * counts as new. ActivityDetails and TaskId are set from outside, and every server call goes
 * through ActivityDetails. IsNew depends on TaskId, so submitting before the task has an id sends
 * nothing and leaves added files pending for a later submit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    /// <summary>
    /// Tab of the task details screen with the task's attachments. Files added to it stay pending
    /// until the task is saved; then the tab sends them for the saved task's id.
    /// </summary>
    public class AttachmentsGridViewModel : AttachmentsGridViewModelBase<Attachment>, IAttachmentContainerTabViewModel, INotifyPanel
    {
        private ActivityDetails _activityDetails;
        private ConnectionMetadata _metadata;
        private int? _taskId;
        private int? _projectId;
        private NotificationsViewModel _notificationsViewModel;

        /// <summary>
        /// Takes none of the services that the other constructor passes to the base.
        /// </summary>
        public AttachmentsGridViewModel()
        {
        }

        public AttachmentsGridViewModel(Func<IOpenFileService> openFileService, Func<ISaveFileSerivce> saveFileService,
            IWindowManager windowManager, ISettingsProvider settingsProvider, IEventAggregator eventAggregator)
            : base(openFileService, saveFileService, windowManager, settingsProvider, eventAggregator)
        {
        }

        public ActivityDetails ActivityDetails
        {
            get => _activityDetails;
            set
            {
                if (Equals(_activityDetails, value))
                    return;
                _activityDetails = value;
                OnPropertyChanged(() => ActivityDetails);
            }
        }

        public ConnectionMetadata Metadata
        {
            get => _metadata;
            set
            {
                if (Equals(_metadata, value))
                    return;
                _metadata = value;
                OnPropertyChanged(() => Metadata);
            }
        }

        /// <summary>The key of the task's cached list changes with the task.</summary>
        public int? TaskId
        {
            get => _taskId;
            set
            {
                if (_taskId == value)
                    return;
                _taskId = value;
                // CacheKey is built from TaskId, so its change is raised together with TaskId's.
                OnPropertyChanged(() => CacheKey);
                OnPropertyChanged(() => TaskId);
            }
        }

        public int? ProjectId
        {
            get => _projectId;
            set
            {
                if (_projectId == value)
                    return;
                _projectId = value;
                OnPropertyChanged(() => ProjectId);
            }
        }

        public int TabOrder => (int)TaskDetailsTabsOrder.Attachments;

        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if (Equals(_notificationsViewModel, value))
                    return;
                _notificationsViewModel = value;
                OnPropertyChanged(() => NotificationsViewModel);
            }
        }

        /// <summary>
        /// The task counts as new while IsEmptyOrNullId reports TaskId as unset.
        /// </summary>
        protected override bool IsNew => TaskId.IsEmptyOrNullId();

        /// <summary>
        /// TaskId 42 gives "Task_42_Attachments"; a null TaskId formats as empty, giving
        /// "Task__Attachments".
        /// </summary>
        protected override string CacheKey => string.Format("Task_{0}_Attachments", TaskId);

        protected override Attachment CreateNewInstance() => new Attachment();

        /// <summary>
        /// ActivityDetails must be set before the base loads data, or this throws a
        /// NullReferenceException.
        /// </summary>
        protected override async Task<IEnumerable<Attachment>> GetAttachments() => await ActivityDetails.Attachments.All();

        protected override Task<Stream> GetAttachmentAsStream(Attachment attachment) => attachment.GetAsStream();

        protected override Task OnDeleteAttachmentFromServer(Attachment attachment) => ActivityDetails.Attachments.Delete(attachment);

        /// <summary>
        /// Sends the pending attachments for the task (whose id the details screen has set after
        /// saving it), then reads the list again.
        /// </summary>
        protected override async Task OnSubmitModelAsync()
        {
            // New rows in Data and files in PreAddedAttachments can hold the same item, so
            // Distinct keeps each attachment once in the upload list.
            var attachments = Data.Where(x => x.IsNew).Concat(PreAddedAttachments).Distinct().ToList();
            // With nothing to send, or while the task has no id, the upload block is skipped and
            // the pending items stay where they are.
            if (attachments.Count >= 1 && !IsNew)
            {
                await ActivityDetails.Attachments.InsertChilds(TaskId.ToStringId(), attachments);
                // The sent items are marked as saved so a later submit does not upload them again.
                attachments.ForEach(x => x.IsNew = false);
                ClearPreAddedAttachments();
                await InvalidateCache();
            }

            // The base submit runs in every case, whether or not anything was uploaded.
            await base.OnSubmitModelAsync();
        }
    }
}
