/*
 * Drives a form that creates a project when ProjectId is an empty id and edits the stored project
 * otherwise. OnInitialize attaches four child view models to this screen, sets default dates and
 * registers change handlers. OnModelBindAsync then loads a ProjectDetails, overlays
 * TemplateProject for new projects, and copies its values and option lists into the bindable
 * properties and the child grids. On submit, CollectData writes those properties back into
 * ProjectDetails.Project, which is created or updated before the members and attachments grids
 * submit their own changes. OnInitialize must run before binding, and ProjectLookUp and
 * DescriptionViewModel must already be assigned, because this class creates neither of them.
 */
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Exceptions;
using Evtalix.Services.Ui;
using Evtalix.Services.Ui.ViewModels;
using Caliburn.Micro;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels.ProjectView
{
    /// <summary>
    /// Holds the editable field values and also the option lists they are picked from; every setter
    /// raises change notification only when the new value differs from the stored one.
    /// </summary>
    public class ProjectDetailsViewModel : UiViewModelBase, ITabItem, INotifyPanel
    {

        /// <summary>
        /// Optional seed values for a new project, applied in OnModelBindAsync over the loaded
        /// defaults. Name, Description and the dates fall back to the defaults when null, but
        /// Attachments, Members and ParentId are copied even when null.
        /// </summary>
        public class ProjectTemplate
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public int? ParentId { get; set; }
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public IList<string> Members { get; set; }
            public IList<string> Attachments { get; set; }

        }

        /// <summary>
        /// Used only to record an unauthorized members submit during OnSubmitModelAsync.
        /// </summary>
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ILicenseService _licenseService;
        private readonly ISettingsProvider _settingsProvider;


        /// <summary>
        /// Also raises IsNew, since IsNew is computed from this id; OnSubmitModelAsync sets it
        /// after a create, which switches later submits to the update path.
        /// </summary>
        public int ProjectId
        {
            get => projectId;
            set
            {
                if (projectId == value) return;

                projectId = value;

                OnPropertyChanged(nameof(IsNew));
                OnPropertyChanged(nameof(ProjectId));
            }
        }

        public ProjectTemplate TemplateProject
        {
            get => templateProject;
            set
            {
                if (Equals(templateProject, value)) return;

                templateProject = value;

                OnPropertyChanged(nameof(TemplateProject));
            }
        }


        /// <summary>
        /// The loaded project and its option lists; after binding it is handed to the attachments,
        /// members and tasks grids, and CollectData writes the edited values into its Project.
        /// </summary>
        public ProjectDetails ProjectDetails
        {
            get => projectDetails;
            set
            {
                if (Equals(projectDetails, value)) return;

                projectDetails = value;

                OnPropertyChanged(nameof(ProjectDetails));
            }
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get => notificationsViewModel;
            set
            {
                if (Equals(notificationsViewModel, value)) return;

                notificationsViewModel = value;

                OnPropertyChanged(nameof(NotificationsViewModel));
            }
        }



        /// <summary>
        /// Must be assigned before OnInitialize, which sets its Parent; binding refreshes it only
        /// when the form is allowed to continue.
        /// </summary>
        public ProjectLookUp ProjectLookUp
        {
            get => projectLookUp;
            set
            {
                if (Equals(projectLookUp, value)) return;

                projectLookUp = value;

                OnPropertyChanged(nameof(ProjectLookUp));
            }
        }

        public MembersGridViewModel MembersGridViewModel
        {
            get => membersGridViewModel;
            set
            {
                if (Equals(membersGridViewModel, value)) return;

                membersGridViewModel = value;

                OnPropertyChanged(nameof(MembersGridViewModel));
            }
        }

        public AttachmentsGridViewModel AttachmentsGridViewModel
        {
            get => attachmentsGridViewModel;
            set
            {
                if (Equals(attachmentsGridViewModel, value)) return;

                attachmentsGridViewModel = value;

                OnPropertyChanged(nameof(AttachmentsGridViewModel));
            }
        }

        public RichTextDescriptionViewModel DescriptionViewModel
        {
            get => descriptionViewModel;
            set
            {
                if (Equals(descriptionViewModel, value)) return;

                descriptionViewModel = value;

                OnPropertyChanged(nameof(DescriptionViewModel));
            }
        }

        public TasksGridViewModel TasksGridViewModel
        {
            get => tasksGridViewModel;
            set
            {
                if (Equals(tasksGridViewModel, value)) return;

                tasksGridViewModel = value;

                OnPropertyChanged(nameof(TasksGridViewModel));
            }
        }


        /// <summary>
        /// Parameterless constructor paired with InitOnDesign, which creates three of the grid view
        /// models so the view has something to show.
        /// </summary>
        public ProjectDetailsViewModel() : base(assertDesignMode: true)
        {
        }

        /// <summary>
        /// Starts enabled; OnModelBindAsync can later turn editing off depending on the license.
        /// </summary>
        public ProjectDetailsViewModel(
            ILicenseService licenseService,
            ISettingsProvider settingsProvider)
        {
            this._licenseService = licenseService;
            this._settingsProvider = settingsProvider;

            IsEnabled = true;
        }

        protected override void InitOnDesign()
        {
            base.InitOnDesign();

            AttachmentsGridViewModel = new AttachmentsGridViewModel();
            MembersGridViewModel = new MembersGridViewModel();
            TasksGridViewModel = new TasksGridViewModel();
        }

        /// <summary>
        /// Each child is added to Items and conducted with this screen so it is activated and
        /// deactivated along with it, and gets this screen as Parent.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            ProjectLookUp.Parent = this;


            Items.Add(AttachmentsGridViewModel);
            AttachmentsGridViewModel.ConductWith(this);
            AttachmentsGridViewModel.Parent = this;

            Items.Add(MembersGridViewModel);
            MembersGridViewModel.ConductWith(this);
            MembersGridViewModel.Parent = this;

            Items.Add(DescriptionViewModel);
            DescriptionViewModel.ConductWith(this);
            DescriptionViewModel.Parent = this;

            Items.Add(TasksGridViewModel);
            TasksGridViewModel.ConductWith(this);
            TasksGridViewModel.Parent = this;

            // Placeholder values shown before binding; OnModelBindAsync overwrites the name and
            // dates from the loaded project. AddMonths clamps to the month's last day, so the 31st
            // followed by a 30-day month gives the 30th.
            DisplayName = EpUiResx.ProjectViewModel_New_DisplayName;
            StartDate = DateTime.Today;
            EndDate = DateTime.Today.AddMonths(months: 1);

            // Stays true until binding replaces it with the value from ProjectDetails.
            CanCreateProjects = true;

            // Keeps StartDate no later than EndDate: moving start to day 10 while end is day 5
            // sets end to day 10. The handler below does the reverse. Each correction makes the
            // dates equal, so the other handler's condition is false and the pair does not bounce.
            // A null on either side makes the lifted comparison false, so nothing is adjusted.
            // Subscriptions are disposed with Handlers.
            this.IfChanged(p => p.StartDate)
                .If(v => v.StartDate > EndDate)
                .Do(p => EndDate = p.StartDate)
                .DisposeWith(Handlers);

            // Only for new projects, and only when Ui's metadata asks for generated identifiers,
            // does each name change regenerate Identifier; if ProjectDetails is still null the
            // identifier becomes null. Editing an existing project keeps its stored identifier.
            this.IfChanged(p => p.Name)
                .If(x => Ui != null && IsNew && Ui.Metadata.UseProjectGeneratedIdentifier)
                .Do(p => Identifier = ProjectDetails?.GenerateIdentifierByName(p.Name))
                .DisposeWith(Handlers);

            this.IfChanged(p => p.EndDate)
                .If(v => v.EndDate < StartDate)
                .Do(p => StartDate = p.EndDate)
                .DisposeWith(Handlers);
        }

        /// <summary>
        /// Synchronous part of binding; OnModelBindAsync sets IsNew on the description editor again
        /// once the project is loaded.
        /// </summary>
        protected override void OnModelBind()
        {
            DescriptionViewModel.IsNew = IsNew;
        }

        /// <summary>
        /// Loads the project in one of two ways depending on IsNew, then fills the shared bindable
        /// properties, applies license limits and finally hands metadata to the tasks grid and
        /// refreshes the lookup.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            if (IsNew)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.New_Project);

                DisplayName = EpUiResx.ProjectViewModel_New_DisplayName;

                // Replaces any previously bound ProjectDetails, so everything below reads the
                // freshly loaded object.
                ProjectDetails = await Ui.LoadDefaultNewProject();

                if (TemplateProject != null)
                {
                    // The template's HTML is converted to whatever rich text kind the description
                    // editor uses; a null result keeps the default description.
                    ProjectDetails.Project.Description = RichTextUtility.ConvertHtmlToRichText(TemplateProject.Description, DescriptionViewModel.TypeOfRichText) ?? ProjectDetails.Project.Description;
                    ProjectDetails.Project.Name = TemplateProject.Name ?? ProjectDetails.Project.Name;
                    ProjectDetails.Project.StartDate = TemplateProject.StartDate ?? ProjectDetails.Project.StartDate;
                    ProjectDetails.Project.EndDate = TemplateProject.EndDate ?? ProjectDetails.Project.EndDate;
                    ProjectDetails.Project.Attachments = TemplateProject.Attachments;
                    ProjectDetails.Project.Members = TemplateProject.Members;
                    ProjectDetails.Project.ParentId = TemplateProject.ParentId.ToStringId();
                }

                // For a new project every available module and task type starts selected. Names
                // are cast to object because the selection properties are IList<object>;
                // CollectData casts them back to string.
                SelectedModules = ProjectDetails.AvailableModules?.Select(x => x.Name).ToList().Cast<object>().ToList();
                SelectedTaskTypes = ProjectDetails.AvailableTaskTypes?.Select(x => x.Name).ToList().Cast<object>().ToList();

                // A new project is offered every available status, without the workflow filter
                // used when editing.
                ProjectStatuses = ProjectDetails.AvailableStatuses;
            }
            else
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Edit_Project);

                DisplayName = EpUiResx.ProjectViewModel_ProjectUpdate_DisplayName;

                ProjectDetails = await Ui.GetProjectDetails(this.ProjectId.ToStringId());
                // The stored identifier is kept; the name-driven regeneration in OnInitialize is
                // skipped because IsNew is false here.
                this.Identifier = ProjectDetails.Project.Identifier;

                if (ProjectDetails.Project.Modules != null)
                {
                    // Stored module ids are joined to available modules by ModuleId to obtain
                    // names; an id with no matching available module is dropped. When Modules is
                    // null, SelectedModules keeps its previous value.
                    SelectedModules = ProjectDetails.Project.Modules.Join(ProjectDetails.AvailableModules, m => m, am => am.ModuleId, (m, am) => am.Name).ToList().Cast<object>().ToList();
                }
                // Trackers are stored as names, so unlike modules they need no join.
                SelectedTaskTypes = ProjectDetails.Project.Trackers?.ToList().Cast<object>().ToList();

                // && binds tighter than ||, so a status passes if it belongs to the project's
                // workflow, or has workflow "0" and the name "Template", or is named "Draft" in
                // any workflow.
                ProjectStatuses = ProjectDetails.AvailableStatuses.Where(s => s.WorkflowId == ProjectDetails.Project.WorkflowId || s.WorkflowId == "0" && s.Name == "Template" || s.Name == "Draft").ToList();
            }

            // For a new project this Name assignment can fire the identifier handler. Setting
            // StartDate before EndDate can briefly move EndDate through the clamp handler, but the
            // next line sets the loaded end; if that end precedes the loaded start, the handler
            // pulls StartDate back to it.
            Name = ProjectDetails.Project.Name;
            this.StartDate = ProjectDetails.Project.StartDate;
            this.EndDate = ProjectDetails.Project.EndDate;
            this.IsPublic = ProjectDetails.Project.IsPublic;
            this.IsInheritMembers = ProjectDetails.Project.IsInheritMembers;

            DescriptionViewModel.Description = ProjectDetails.Project.Description;

            DescriptionViewModel.IsNew = IsNew;

            // Portfolios and customers are sorted by name; priorities and parent projects keep the
            // order they arrive in.
            Portfolios = ProjectDetails.AvailablePortfolios.OrderBy(x => x.Name).ToList();
            Priorities = ProjectDetails.AvailablePriorities;
            Customers = ProjectDetails.AvailableCustomers.OrderBy(x => x.Name).ToList();

            Projects = ProjectDetails.AvailableParents;

            // Plain name lists for the multi-select controls; null when the matching available
            // list is null.
            TaskTypes = ProjectDetails.AvailableTaskTypes?.Select(x => x.Name).ToList();
            Modules = ProjectDetails.AvailableModules?.Select(x => x.Name).ToList();

            // SingleOrDefault returns null when no option has the stored id and throws if two
            // options share it; the same holds for status and parent below.
            SelectedPriority = Priorities.SingleOrDefault(p => p.Id == ProjectDetails.Project.PriorityId);
            SelectedProjectStatus = ProjectStatuses.SingleOrDefault(p => p.Id == ProjectDetails.Project.ProjectStatusId);
            // The parent is looked up only for a non-empty id; otherwise SelectedProject keeps its
            // current value.
            if (ProjectDetails.Project.ParentId.IsNotEmptyId())
            {
                SelectedProject = ProjectDetails.AvailableParents?.SingleOrDefault(p => p.Id == ProjectDetails.Project.ParentId);
            }

            // Binding gives the three grids the loaded details; submit later re-hands them to the
            // members and attachments grids.
            this.AttachmentsGridViewModel.ProjectDetails = ProjectDetails;
            this.MembersGridViewModel.ProjectDetails = ProjectDetails;
            this.TasksGridViewModel.ProjectDetails = ProjectDetails;

            CanCreateProjects = ProjectDetails.CanCreateNewProjects;
            CanChoosePortfolio = ProjectDetails.PortfoliosIsSupported;

            // IsFree is checked first, so its message wins when both flags are set. Either case
            // disables editing, but binding carries on below.
            if (_licenseService.License.IsFree)
            {
                Notificator.AddSpecialMessage(EpUiResx.Editing_InExpired, SpecialNotify.TrialLicenseExpired);
                IsEnabled = false;
            }
            else if (_licenseService.License.IsNotLicensedVersion)
            {
                Notificator.AddSpecialMessage(SpecialNotify.EditingInFreeMode);
                IsEnabled = false;
            }

            // A new project without create permission stops here with a message, so the tasks grid
            // gets no metadata and the lookup is not refreshed; CanCreate is already false through
            // CanCreateProjects.
            if (IsNew && !CanCreateProjects)
            {
                Notificator.AddMessage(EpUiResx.ProjectView_CanCreateProjects_Permission);
                return;
            }

            TasksGridViewModel.Metadata = Ui.Metadata;
            ProjectLookUp.BeginRefreshData();
        }

        /// <summary>
        /// Copies the editable values back into ProjectDetails.Project. Name, dates, description,
        /// identifier and the two flags are always written, even when null; each selection
        /// overwrites the project only when it is non-null, so a null selection keeps the value
        /// already on the project.
        /// </summary>
        public void CollectData()
        {
            ProjectDetails.Project.Name = this.Name;
            ProjectDetails.Project.StartDate = this.StartDate;
            ProjectDetails.Project.EndDate = this.EndDate;
            ProjectDetails.Project.Description = this.DescriptionViewModel.Description;
            this.ProjectDetails.Project.Identifier = this.Identifier;
            this.ProjectDetails.Project.IsPublic = this.IsPublic;
            this.ProjectDetails.Project.IsInheritMembers = this.IsInheritMembers;

            if (SelectedPriority != null)
                ProjectDetails.Project.PriorityId = SelectedPriority.Id;

            if (SelectedProjectStatus != null)
            {
                ProjectDetails.Project.ProjectStatusId = SelectedProjectStatus.Id;
                ProjectDetails.Project.WorkflowId = SelectedProjectStatus?.WorkflowId;
            }

            if (SelectedCustomer != null)
                ProjectDetails.Project.CustomerId = SelectedCustomer.Id.ToId();

            if (SelectedPortfolio != null)
                ProjectDetails.Project.PortfolioId = SelectedPortfolio.Id.ToId();

            if (SelectedProject != null)
            {
                ProjectDetails.Project.ParentId = SelectedProject.Id;
                ProjectDetails.Project.ParentName = SelectedProject.Name;
            }

            // Cast<string> expects every element to be a string, which binding ensures by filling
            // the selections with names.
            if (SelectedTaskTypes != null)
                ProjectDetails.Project.Trackers = SelectedTaskTypes.Cast<string>().ToList();

            if (SelectedModules != null)
                ProjectDetails.Project.Modules = SelectedModules.Cast<string>().ToList();
        }

        /// <summary>
        /// If SubmitModelAsync throws, TryClose is skipped and the form stays open with the entered
        /// values.
        /// </summary>
        public async Task Create()
        {
            await SubmitModelAsync();

            TryClose();
        }

        /// <summary>
        /// Caliburn.Micro uses this Can-prefixed property as the guard for Create; Name and
        /// CanCreateProjects raise it on change, and a blank or whitespace name keeps it false.
        /// </summary>
        public bool CanCreate => CanCreateProjects && !string.IsNullOrWhiteSpace(Name);

        public bool IsNew => ProjectId.IsEmptyId();


        /// <summary>
        /// Order matters: CollectData must run before the create or update so the edits reach the
        /// server, and the grids submit afterwards so a newly created project already exists when
        /// members and attachments are saved.
        /// </summary>
        protected override async Task OnSubmitModelAsync()
        {
            CollectData();

            if (IsNew)
            {
                await ProjectDetails.CreateThisProject();

                // Taking the id the created project now carries makes IsNew false, so a second
                // submit from the same form updates instead of creating again.
                ProjectId = ProjectDetails.Project.Id.ToId();

                EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.New_Project_Creating_Count, 1);
            }
            else
            {
                await ProjectDetails.UpdateProject();

                EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.Project_Updating_Count, 1);
            }

            // Both grids are given the current details again before their own submits run.
            AttachmentsGridViewModel.ProjectDetails = MembersGridViewModel.ProjectDetails = ProjectDetails;

            // Only an UnauthorizedException from the members grid is caught: it is logged and
            // shown, and saving continues with attachments. Any other failure, including one from
            // attachments, propagates and skips the base submit.
            try
            {
                await MembersGridViewModel.SubmitModelAsync();
            }
            catch (UnauthorizedException ex)
            {
                _logger.Warn(ex, "Members update is unauthorized.");
                Notificator.AddMessage("Error updating members: Unauthorized");
            }

            await AttachmentsGridViewModel.SubmitModelAsync();

            await base.OnSubmitModelAsync();
        }


        /// <summary>
        /// Also raises CanCreate, since the Create guard depends on this value.
        /// </summary>
        public bool CanCreateProjects
        {
            get => canCreateProjects;
            set
            {
                if (canCreateProjects == value) return;

                canCreateProjects = value;

                OnPropertyChanged(nameof(CanCreate));
                OnPropertyChanged(nameof(CanCreateProjects));

            }
        }

        /// <summary>
        /// Set from ProjectDetails.PortfoliosIsSupported during binding.
        /// </summary>
        public bool CanChoosePortfolio
        {
            get => canChoosePortfolio;
            set
            {
                if (canChoosePortfolio == value) return;

                canChoosePortfolio = value;

                OnPropertyChanged(nameof(CanChoosePortfolio));
            }
        }

        public IList<Portfolio> Portfolios
        {
            get => portfolios;
            set
            {
                if (Equals(portfolios, value)) return;

                portfolios = value;

                OnPropertyChanged(nameof(Portfolios));
            }
        }

        public IList<Customer> Customers
        {
            get => customers;
            set
            {
                if (Equals(customers, value)) return;

                customers = value;

                OnPropertyChanged(nameof(Customers));
            }
        }

        public IList<ProjectStatus> ProjectStatuses
        {
            get => projectStatuses;
            set
            {
                if (Equals(projectStatuses, value)) return;

                projectStatuses = value;

                OnPropertyChanged(nameof(ProjectStatuses));
            }
        }

        public IList<Priority> Priorities
        {
            get => priorities;
            set
            {
                if (Equals(priorities, value)) return;

                priorities = value;

                OnPropertyChanged(nameof(Priorities));
            }
        }

        /// <summary>
        /// Candidate parent projects; binding selects the parent by matching its id against this
        /// list.
        /// </summary>
        public IList<ProjectNames> Projects
        {
            get => projects;
            set
            {
                if (Equals(projects, value)) return;

                projects = value;

                OnPropertyChanged(nameof(Projects));
            }
        }

        public IList<string> TaskTypes
        {
            get => taskTypes;
            set
            {
                if (Equals(taskTypes, value)) return;

                taskTypes = value;

                OnPropertyChanged(nameof(TaskTypes));
            }
        }

        public IList<string> Modules
        {
            get => modules;
            set
            {
                if (Equals(Modules, value)) return;

                modules = value;

                OnPropertyChanged(nameof(Modules));
            }
        }

        /// <summary>
        /// Ordinal comparison, so a change of letter case alone counts as a change. Also raises
        /// CanCreate, and for new projects may regenerate Identifier through the handler in
        /// OnInitialize.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal)) return;

                name = value;

                OnPropertyChanged(nameof(CanCreate));
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Identifier
        {
            get => this.identifier;
            set
            {
                if (string.Equals(this.identifier, value, StringComparison.Ordinal)) return;

                this.identifier = value;

                OnPropertyChanged(nameof(Identifier));
            }
        }

        public bool IsPublic
        {
            get => this.isPublic;
            set
            {
                if (this.isPublic == value) return;

                this.isPublic = value;

                OnPropertyChanged(nameof(IsPublic));
            }
        }


        public bool IsInheritMembers
        {
            get => this.isInheritMembers;
            set
            {
                if (this.isInheritMembers == value) return;

                this.isInheritMembers = value;

                OnPropertyChanged(nameof(IsInheritMembers));
            }
        }

        /// <summary>
        /// Nullable; both clamp handlers compare through lifted operators, so a null date never
        /// triggers a correction.
        /// </summary>
        public DateTime? StartDate
        {
            get => startDate;
            set
            {
                if (Nullable.Equals(StartDate, value)) return;

                startDate = value;

                OnPropertyChanged(nameof(StartDate));
            }
        }

        public DateTime? EndDate
        {
            get => endDate;
            set
            {
                if (Nullable.Equals(EndDate, value)) return;

                endDate = value;

                OnPropertyChanged(nameof(EndDate));
            }
        }

        public Portfolio SelectedPortfolio
        {
            get => selectedPortfolio;
            set
            {
                if (Equals(selectedPortfolio, value)) return;

                selectedPortfolio = value;

                OnPropertyChanged(nameof(SelectedPortfolio));
            }
        }

        public Customer SelectedCustomer
        {
            get => selectedCustomer;
            set
            {
                if (Equals(selectedCustomer, value)) return;

                selectedCustomer = value;

                OnPropertyChanged(nameof(SelectedCustomer));
            }
        }

        public ProjectStatus SelectedProjectStatus
        {
            get => selectedProjectStatus;
            set
            {
                if (Equals(selectedProjectStatus, value)) return;

                selectedProjectStatus = value;

                OnPropertyChanged(nameof(SelectedProjectStatus));
            }
        }

        public Priority SelectedPriority
        {
            get => selectedPriority;
            set
            {
                if (Equals(selectedPriority, value)) return;

                selectedPriority = value;

                OnPropertyChanged(nameof(SelectedPriority));
            }
        }

        /// <summary>
        /// Typed as IList&lt;object&gt; for binding to a multi-select control; CollectData requires
        /// each element to be a string name.
        /// </summary>
        public IList<object> SelectedTaskTypes
        {
            get => selectedTaskTypes;
            set
            {
                if (Equals(selectedTaskTypes, value)) return;

                selectedTaskTypes = value;

                OnPropertyChanged(nameof(SelectedTaskTypes));
            }
        }

        public IList<object> SelectedModules
        {
            get => selectedModules;
            set
            {
                if (Equals(selectedModules, value)) return;

                selectedModules = value;

                OnPropertyChanged(nameof(SelectedModules));
            }
        }

        public ProjectNames SelectedProject
        {
            get => selectedProject;
            set
            {
                if (Equals(selectedProject, value)) return;

                selectedProject = value;

                OnPropertyChanged(nameof(SelectedProject));
            }
        }


        /// <summary>
        /// Backing fields for the properties above; the shown code assigns them only inside those
        /// setters, so every change goes through the equality check and notification.
        /// </summary>
        private int projectId;
        private ProjectTemplate templateProject;
        private ProjectDetails projectDetails;

        private NotificationsViewModel notificationsViewModel;

        private ProjectLookUp projectLookUp;
        private MembersGridViewModel membersGridViewModel;
        private AttachmentsGridViewModel attachmentsGridViewModel;
        private RichTextDescriptionViewModel descriptionViewModel;
        private TasksGridViewModel tasksGridViewModel;

        private bool canCreateProjects;
        private bool canChoosePortfolio;
        private IList<Portfolio> portfolios;
        private IList<Customer> customers;
        private IList<ProjectStatus> projectStatuses;
        private IList<Priority> priorities;
        private IList<ProjectNames> projects;

        private IList<string> taskTypes;
        private IList<string> modules;

        private string name;
        private string identifier;
        private bool isPublic;
        private bool isInheritMembers;
        private DateTime? startDate;
        private DateTime? endDate;
        private Portfolio selectedPortfolio;
        private Customer selectedCustomer;
        private ProjectStatus selectedProjectStatus;
        private Priority selectedPriority;
        private IList<object> selectedTaskTypes;
        private IList<object> selectedModules;
        private ProjectNames selectedProject;
    }
}
