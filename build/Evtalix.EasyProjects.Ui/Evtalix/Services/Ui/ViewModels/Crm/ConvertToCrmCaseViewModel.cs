/*
 * Backs a CRM case details screen made of a description editor and a set of tab view models.
 * OnInitialize makes the description and each tab conducted children with this view model as
 * parent, adds them to Items, and builds the attach command. OnModelBindAsync then loads the case
 * when CrmCaseId is not 0, hands metadata to every tab, re-raises their IsEnabled state and picks
 * an enabled tab. DescriptionViewModel and ProjectLookUp must be assigned before initialization,
 * because both are dereferenced there without null checks. Property setters raise a change
 * notification only when the new value differs from the stored one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.EasyProjects.Ui.ViewModels.Crm;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Caliburn.Micro;
using NLog;
using TaskStatus = Evtalix.Model.TaskStatus;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services.Ui.ViewModels.Crm
{
    public class ConvertToCrmCaseViewModel : UiViewModelBase, INotifyPanel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private BindableCollection<ICrmCaseDetailsTabViewModel> tabs;
        private NotificationsViewModel notificationsViewModel;
        private RichTextDescriptionViewModel descriptionViewModel;
        /// <summary>
        /// Default caption, shown until DisplayName is assigned a different string under ordinal
        /// comparison.
        /// </summary>
        private string displayName = "Task Details";
        private CrmCase crmCase;
        private int crmCaseId;

        private ProjectLookUp projectLookUp;
        private ICommand attachCommand;
        private bool isCompactView;
        private bool isTabsVisible = true;
        private IList<TaskType> taskTypes;
        private IList<TaskStatus> taskStatuses;
        private IList<User> users;
        private ICrmCaseDetailsTabViewModel selectedTab;
        private bool showHeader;


        public ConvertToCrmCaseViewModel()
        {
        }

        public BindableCollection<ICrmCaseDetailsTabViewModel> Tabs
        {
            get => this.tabs;
            private set
            {
                // object.Equals on a collection is reference equality, so a different collection
                // with the same items still replaces the field and raises the notification.
                if (object.Equals(this.Tabs, value))
                {
                    return;
                }

                this.tabs = value;
                this.OnPropertyChanged(nameof(this.Tabs));
            }
        }

        public override string DisplayName
        {
            get => this.displayName;
            set
            {
                if (string.Equals(this.displayName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.displayName = value;
                this.OnPropertyChanged(nameof(this.DisplayName));
            }
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get => notificationsViewModel;
            set
            {
                if (Equals(notificationsViewModel, value)) { return; }
                notificationsViewModel = value;
                OnPropertyChanged(nameof(NotificationsViewModel));
            }
        }

        public RichTextDescriptionViewModel DescriptionViewModel
        {
            get => descriptionViewModel;
            set
            {
                if (Equals(descriptionViewModel, value)) { return; }
                descriptionViewModel = value;
                OnPropertyChanged(nameof(DescriptionViewModel));
            }
        }

        public CrmCase CrmCase
        {
            get => crmCase;
            protected set
            {
                if (object.Equals(crmCase, value))
                {
                    return;
                }

                crmCase = value;
                this.OnPropertyChanged(nameof(this.CrmCase));
            }
        }

        public int CrmCaseId
        {
            get => this.crmCaseId;
            set
            {
                if (this.crmCaseId == value)
                {
                    return;
                }

                this.crmCaseId = value;
                // IsNew is computed from CrmCaseId, so it is notified here as well. For example, a
                // change from 0 to 42 makes IsNew go from true to false.
                this.OnPropertyChanged(nameof(IsNew));
                this.OnPropertyChanged(nameof(this.CrmCaseId));
            }
        }

        public ProjectLookUp ProjectLookUp
        {
            get => this.projectLookUp;
            set
            {
                if (object.Equals(this.projectLookUp, value))
                {
                    return;
                }

                this.projectLookUp = value;
                this.OnPropertyChanged(nameof(ProjectLookUp));
            }
        }

        /// <summary>
        /// An id of 0 marks a case with no stored record, so OnModelBindAsync skips loading it.
        /// </summary>
        public bool IsNew => this.CrmCaseId == 0;

        public ICommand AttachCommand
        {
            get => this.attachCommand;
            set
            {
                if (object.Equals(this.attachCommand, value))
                {
                    return;
                }

                this.attachCommand = value;
                this.OnPropertyChanged(nameof(this.AttachCommand));
            }
        }

        public bool IsCompactView
        {
            get => this.isCompactView;
            set
            {
                if (this.isCompactView == value)
                {
                    return;
                }

                this.isCompactView = value;
                this.OnPropertyChanged(nameof(this.IsCompactView));
            }
        }

        public bool IsTabsVisible
        {
            get => this.isTabsVisible;
            set
            {
                if (this.isTabsVisible == value)
                {
                    return;
                }

                this.isTabsVisible = value;
                this.OnPropertyChanged(nameof(this.IsTabsVisible));
            }
        }

        /// <summary>
        /// Collection of all Task Types.
        /// </summary>
        public IList<TaskType> TaskTypes
        {
            get => this.taskTypes;
            set
            {
                // Unless the list type overrides Equals, this compares references, so only the
                // same list instance is ignored.
                if (object.Equals(this.TaskTypes, value))
                {
                    return;
                }

                this.taskTypes = value;
                this.OnPropertyChanged(nameof(this.TaskTypes));
            }
        }

        /// <summary>
        /// Collection of all Task Statuses.
        /// </summary>
        public IList<TaskStatus> TaskStatuses
        {
            get => this.taskStatuses;
            set
            {
                if (object.Equals(this.TaskStatuses, value))
                {
                    return;
                }

                this.taskStatuses = value;
                this.OnPropertyChanged(nameof(this.TaskStatuses));
            }
        }

        /// <summary>
        /// Collection of all Users.
        /// </summary>
        public IList<User> Users
        {
            get => this.users;
            set
            {
                if (object.Equals(this.Users, value))
                {
                    return;
                }

                this.users = value;
                this.OnPropertyChanged(nameof(this.Users));
            }
        }

        /// <summary>
        /// Return current selected (Tab) of the tabcontrol
        /// </summary>
        public ICrmCaseDetailsTabViewModel SelectedTab
        {
            get => this.selectedTab;
            set
            {
                if (object.Equals(this.selectedTab, value))
                {
                    return;
                }

                this.selectedTab = value;
                this.OnPropertyChanged(nameof(this.SelectedTab));
            }
        }

        public bool ShowHeader
        {
            get => showHeader;
            set
            {
                if (showHeader == value) { return; }
                showHeader = value;
                OnPropertyChanged(nameof(ShowHeader));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // An existing collection is kept; otherwise an empty one is created, so the loops and
            // LINQ calls below never see null.
            this.Tabs = this.Tabs ?? new BindableCollection<ICrmCaseDetailsTabViewModel>();
            this.SettingsProvider.LoadSettings<UiSettings>();
            // Throws NullReferenceException if ProjectLookUp was not assigned before
            // initialization.
            this.ProjectLookUp.Parent = this;

            // DescriptionViewModel must already be set, because ConductWith is called on it in the
            // next step.
            this.Items.Add(this.DescriptionViewModel);
            this.DescriptionViewModel.ConductWith(this);
            this.DescriptionViewModel.Parent = this;

            // Adds an attachment through the first tab that is an AttachmentsGridViewModel. When
            // there is no such tab, the null-conditional call makes the command do nothing.
            this.AttachCommand = new DelegateCommand(() =>
            {
                this.Tabs.OfType<AttachmentsGridViewModel>().FirstOrDefault()?.AddAttachment();
            });
            // Every tab must also implement IScreen and IChild<IViewModelBase>, or these casts
            // throw InvalidCastException.
            foreach (ICrmCaseDetailsTabViewModel tabViewModel in this.Tabs)
            {
                ((IScreen)tabViewModel).ConductWith(this);
                ((IChild<IViewModelBase>)tabViewModel).Parent = this;
            }

            // Items ends up with the description first, followed by the tabs in their collection
            // order.
            this.Items.AddRange(this.Tabs);
            // The first tab is picked regardless of IsEnabled. OnModelBindAsync later replaces it
            // if it turns out to be disabled. With no tabs, SelectedTab is null.
            this.SelectedTab = this.Tabs.FirstOrDefault();
            ConvertToCrmCaseViewModel._logger.Debug("Initializing for {0}", this.CrmCase);
        }

        protected override void OnModelBind()
        {
            // Raises IsEnabled on each tab so bound views re-read it after a model bind.
            this.Tabs.Apply(x => x.NotifyOfPropertyChange("IsEnabled"));
        }

        protected override async Task OnModelBindAsync()
        {
            if (!this.IsNew)
            {
                // Only an existing case is fetched; for example, CrmCaseId 42 requests Get(42).
                this.CrmCase = await this.Ui.CrmData.Get(this.CrmCaseId);
            }

            // Ensures CrmCase is non-null afterwards, whether the case is new or the fetch
            // returned null.
            this.CrmCase = this.CrmCase ?? new CrmCase();
            foreach (ICrmCaseDetailsTabViewModel tabViewModel in this.Tabs)
            {
                // Metadata is assigned before the IsEnabled notifications and the enabled-tab
                // check below, which read the tabs' state.
                tabViewModel.Metadata = this.Ui.Metadata;
            }

            this.Tabs.Apply(x => x.NotifyOfPropertyChange("IsEnabled"));

            // An enabled tab chosen earlier is kept; otherwise the first enabled tab is chosen, and
            // SelectedTab is null when none are enabled.
            if (this.SelectedTab == null || !this.SelectedTab.IsEnabled)
            {
                this.SelectedTab = this.Tabs.FirstOrDefault(x => x.IsEnabled);
            }

            // The project lookup refresh is started last, after the case is loaded and a tab is
            // selected.
            this.ProjectLookUp.BeginRefreshData();
        }
    }
}
