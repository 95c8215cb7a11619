/*
 * A project's attachments grid: it binds to a ProjectDetails, shows attachment columns, reads
 * existing attachments through ProjectDetails.Attachments and uploads new ones on submit.
 * ProjectDetails must be set before the base class asks for IsNew, CacheKey or the attachment
 * list, because each of these reads ProjectDetails.Project. For a project with an empty id, file
 * paths listed on the project are loaded from disk into Data at bind time. They are inserted
 * later, on submit. Submit errors are passed to Notificator instead of being thrown.
 */
#region Usings

using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Model;
using Evtalix.Model.Base;

using Autofac;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.Framework.Settings;
using NLog;

using Evtalix.Resrces;
using Task = System.Threading.Tasks.Task;

#endregion

namespace Evtalix.EasyProjects.Ui.ViewModels.ProjectView
{
    public class AttachmentsGridViewModel : AttachmentsGridViewModelBase<Attachment>, INotifyPanel
    {
        #region Variables

        private ProjectDetails _projectDetails;
        private NotificationsViewModel _notificationsViewModel;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Properties

        public ProjectDetails ProjectDetails
        {
            get { return _projectDetails; }
            // IsNew and CacheKey are both derived from ProjectDetails, so the setter raises change
            // notifications for them as well. Setting an equal value raises nothing.
            set
            {
                if (Equals(_projectDetails, value))
                {
                    return;
                }

                _projectDetails = value;
                NotifyOfPropertyChange(() => IsNew);
                NotifyOfPropertyChange(() => CacheKey);
                NotifyOfPropertyChange(() => ProjectDetails);
            }
        }

        #endregion

        #region Constructors

        public AttachmentsGridViewModel()
        {
        }

        public AttachmentsGridViewModel(Func<IOpenFileService> openFileService, Func<ISaveFileSerivce> saveFileSerivce, IWindowManager windowManager, ISettingsProvider settingsProvider, IEventAggregator eventAggregator) :
            base(openFileService, saveFileSerivce, windowManager,settingsProvider,eventAggregator)
        {            
        }

        #endregion

        #region Overrideds

        /// <summary>
        /// Reads ProjectDetails.Project.Id directly, so it fails if either ProjectDetails or
        /// Project is null.
        /// </summary>
        protected override bool IsNew => ProjectDetails.Project.Id.IsEmptyId();

        protected override Attachment CreateNewInstance()
        {
            return new Attachment();
        }

        protected override void GenerateColumns(ICollection<GridColumnModel> columns)
        {
            base.GenerateColumns( columns );

            // Only FileName and FileLength are visible. FileLength is drawn with the file-size
            // template at width 100.
            AddColumnFor(m => m.Id).Hide();
            AddColumnFor(m => m.FileName);
            AddColumnFor(m => m.FileLength).AsTemplate(GridColumnType.FileSize).SetWidth(100);
            AddColumnFor(m => m.Description).Hide();
            AddColumnFor(m => m.UserName).Hide();
            AddColumnFor(m => m.PostDate).Hide();
        }

        protected override Task<Stream> GetAttachmentAsStream(Attachment attachment)
        {
            return attachment.GetAsStream();
        }

        protected override async Task<IEnumerable<Attachment>> GetAttachments()
        {
            return await ProjectDetails.Attachments.All();
        }

        protected override Attachment loadAttachmentFromFile(FileInfo file)
        {
            var result = base.loadAttachmentFromFile(file);
            // For an unsaved project this stamps the empty id. OnSubmitModelAsync overwrites it
            // once the project has a non-empty id.
            result.ProjectId = ProjectDetails.Project.Id;
            return result;
        }

        protected override Task OnDeleteAttachmentFromServer(Attachment attach)
        {
            return ProjectDetails.Attachments.Delete(attach);
        }

        protected override string CacheKey
        {
            get
            {
                // For example, project id 42 gives "Project_42_Attachments".
                return String.Format("Project_{0}_Attachments", ProjectDetails.Project.Id);
            }
        }

        protected async override Task OnModelBindAsync()
        {
            await base.OnModelBindAsync();

            // loading preattached
            if (IsNew && ProjectDetails.Project.Attachments != null)
            {
                ProjectDetails.Project.Attachments
                    .Where(File.Exists)
                    .ToList()
                    .ForEach(f =>
                    {
                        var att = loadAttachmentFromFile(new FileInfo(f));
                        Data.Add(att);
                    });
            }
        }

        protected async override Task OnSubmitModelAsync()
        {
            // Captured before the try block so the catch can inspect the build version.
            var ac_info = Ui.AccountInfo;
            
            // The new items are copied into a list first, so clearing IsNew inside the loop does
            // not change what is being enumerated.
            var newAttachments = Data.Where(x=>x.IsNew).ToList();

            try
            {
                var pId = ProjectDetails.Project?.Id;
                foreach (var attachment in newAttachments)
                {
                    // If the project id is null or empty, each attachment keeps whatever ProjectId
                    // it already had.
                    if (pId.IsNotNullOrEmpty())
                    {
                        attachment.ProjectId = pId;
                    }

                    // Inserts run one at a time, in order. IsNew is cleared only after an insert
                    // succeeds. On a failure, earlier items stay inserted and not new, while the
                    // failing item and the later ones stay new. The pre-added list is not cleared
                    // and the cache is not invalidated.
                    await ProjectDetails.Attachments.Insert(attachment);
                    attachment.IsNew = false;
                }

                ClearPreAddedAttachments();

                await InvalidateCache();
            }
            catch (Exception e)
            {


                // If the account's build version string contains this literal, a fixed resource
                // message is shown and logged as a warning. Otherwise the exception itself goes to
                // the notifier.
                var isEasy922 = ac_info?.BuildVersion.IsSupported == true && ac_info.BuildVersion.Value.Contains("9.2.2");
                if (isEasy922)
                {
                    Notificator.AddMessage(EpUiResx.Errors_EP922_AddingAttacments);
                    _logger.Warn(EpUiResx.Errors_EP922_AddingAttacments);
                }
                else
                {
                    Notificator.AddException(e);
                }
            }
           
        }

        #endregion

        #region INotifyPanel Members

        /// <summary>
        /// The notifications panel exposed through INotifyPanel. The setter raises a change
        /// notification only when the value actually changes.
        /// </summary>
        public NotificationsViewModel NotificationsViewModel
        {
            get { return _notificationsViewModel; }
            set
            {
                if (Equals(_notificationsViewModel, value))
                {
                    return;
                }

                _notificationsViewModel = value;
                NotifyOfPropertyChange(() => NotificationsViewModel);
            }
        }

        #endregion
    }
}
