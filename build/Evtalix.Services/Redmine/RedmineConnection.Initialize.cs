/*
 * Builds a connection to a Redmine server in two stages: the constructor only stores its
 * dependencies, and Initialize does the real work. Initialize picks the distribution from the host
 * name, creates the services over one lazily built RedmineManager, signs in, and then reads the
 * shared plugin config. It then fills AccountInfo, Metadata, Cache, Ui and Sync mostly with
 * delegates into those services. The delegates capture the service instances, so anything reached
 * through them needs Initialize to have finished first.
 */
using System;
using System.Net.Http;
using Caliburn.Micro;
using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Redmine;
using Evtalix.Redmine.Services;
using Evtalix.Redmine.SharedApi;
using Nito.AsyncEx;
using NLog;
using Redmine.Net.Api;
using CurrentUserWrapper = Evtalix.Redmine.ClientModel.CurrentUserWrapper;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services.Redmine
{
    /// <summary>
    /// The connection to a Redmine server (and its distributions): the services over RedmineManager,
    /// the REST client and the shared API that the other parts of the class and the Redmine
    /// services reach, and Initialize, which signs in and sets AccountInfo, Metadata, Cache, Ui and
    /// Sync from them.
    /// </summary>
    public partial class RedmineConnection
    {
        private static readonly ILogger _logger = LogManager.GetLogger(nameof(RedmineConnection));

        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Passed on to TaskService only.
        /// </summary>
        private readonly ISettingsProvider<ServiceSettings> _tasksSettingsProvider;
        private readonly ILicenseService _licenseService;
        /// <summary>
        /// Given to the message handler that CreateManager builds for RedmineManager.
        /// </summary>
        private readonly ITelemetryProvider _telemetryProvider;

        /// <summary>
        /// Read by GetActivityDetailsById and GetProjectDetailsById; nothing sets them.
        /// </summary>
        private string activityId;
        private string projectId;

        /// <summary>
        /// The services and IsEasyRedmine stay unset until Initialize runs.
        /// </summary>
        public RedmineConnection(ClientSettings settings,
                                 RedmineRestClient restClient,
                                 SharedApiClient sharedApiClient,
                                 IEventAggregator eventAggregator,
                                 ISettingsProvider<ServiceSettings> tasksSettingsProvider,
                                 ILicenseService licenseService,
                                 ITelemetryProvider telemetryProvider)
            : base(settings)
        {
            RestClient = restClient;
            // Wraps the ready client in an AsyncLazy, so callers await it the same way they await
            // the manager.
            Plugin = new AsyncLazy<SharedApiClient>(() => System.Threading.Tasks.Task.FromResult(sharedApiClient));
            _eventAggregator = eventAggregator;
            _tasksSettingsProvider = tasksSettingsProvider;
            _licenseService = licenseService;
            _telemetryProvider = telemetryProvider;
        }

        /// <summary>
        /// RedmineConnection.ProjectDetails reaches the services below as Evtalix.Account, Evtalix.Projects, ...
        /// </summary>
        private RedmineConnection Evtalix => this;

        public RedmineRestClient RestClient { get; }

        /// <summary>
        /// The shared API (the server's plugin): settings, users, custom fields, workflow, PDF.
        /// </summary>
        public AsyncLazy<SharedApiClient> Plugin { get; }

        /// <summary>
        /// This and the services below have private setters and are assigned only in Initialize.
        /// </summary>
        public AccountService Account { get; private set; }

        public TaskService Tasks { get; private set; }

        public ProjectService Projects { get; private set; }

        public AttachmentService Attachments { get; private set; }

        public RedmineUpService RedmineUp { get; private set; }

        public CalendarService Calendar { get; private set; }

        private Operations TasksDetails { get; set; }

        /// <summary>
        /// RedmineConnection.ProjectDetails reaches a project's tasks through it.
        /// </summary>
        private Operations Manager => TasksDetails;

        public bool IsEasyRedmine { get; private set; }

        /// <summary>
        /// Each read calls Account.GetCurrentUser again, so it fails until Initialize has set
        /// Account.
        /// </summary>
        public System.Threading.Tasks.Task<User> CurrentUserAsync => Account.GetCurrentUser();

        /// <summary>
        /// The distribution by the server's address; any other address is a plain Redmine.
        /// </summary>
        public override ServiceProviders GetServiceProvider(Uri addressUri)
        {
            // If the address is null, the ?. chain yields null and the host becomes empty, so the
            // result is PlanoRedmine. Contains matches anywhere in the host, so a host such as
            // app.easyredmine.test gives EasyRedmine. Because the checks run in order, a host with
            // several of these words takes the first match.
            var host = addressUri?.Host.ToLowerInvariant() ?? string.Empty;
            if (host.Contains("easyredmine"))
                return ServiceProviders.EasyRedmine;
            if (host.Contains("redmineup"))
                return ServiceProviders.RedmineUp;
            if (host.Contains("chiliproject"))
                return ServiceProviders.ChiliRedmine;
            return ServiceProviders.PlanoRedmine;
        }

        protected override async Task Initialize()
        {
            var provider = GetServiceProvider(Settings.EasyProjectsRoot);
            // Set before the services are built, because Metadata and the issue details read it
            // later.
            IsEasyRedmine = provider == ServiceProviders.EasyRedmine;

            // CreateManager runs only when a service first awaits this; the same AsyncLazy goes to
            // Account, Tasks, Projects, Attachments and Calendar, so they all share one manager
            // and one API key lookup.
            var client = new AsyncLazy<RedmineManager>(CreateManager);
            Account = new AccountService(client, this);
            Tasks = new TaskService(client, this, _eventAggregator, _tasksSettingsProvider, _licenseService);
            Projects = new ProjectService(RestClient, client);
            Attachments = new AttachmentService(client, RestClient);
            RedmineUp = new RedmineUpService(RestClient, this);
            Calendar = new CalendarService(client, this);
            // Operations reads AccountInfo, Metadata and Cache from the connection only when its
            // methods are called, so it can be built before they are set.
            TasksDetails = new Operations(this);

            // Signs in: a wrong address or user fails here with the server's answer.
            var user = await CurrentUserAsync;
            // Read after the sign-in; its Shared part gives the version and text formatting, and
            // its Public part decides PDF support.
            var shared = await (await Plugin).GetConfig();

            // Both status defaults drop workflowId: for example, DefaultTaskStatus("3", w) asks
            // Account for type 3 whatever w is.
            AccountInfo = new AccountInfo
            {
                Name = user.Name,
                Email = user.EMail,
                ApplicationRoot = Settings.EasyProjectsRoot.AbsoluteUri,
                CurrentUser = user,
                GetUsers = Account.GetUsers,
                GetCustomers = Account.GetCustomers,
                DefaultTaskStatus = (typeId, workflowId) => Account.GetDefaultTaskStatus(typeId.ToId()),
                DefaultClosedTaskStatus = (typeId, workflowId) => Account.GetDefaultClosedTaskStatus(typeId.ToId()),
                AvailableTimeActivities = Account.GetTimeEntryActivities
            };

            // Tags bug reports with the distribution and the server's shared version.
            ReportABugAppender.Service = provider;
            ReportABugAppender.ServiceVersion = shared.Shared.Version;

            // TextFormatting "markdown" or "common_mark" gives ForceMarkDown, an empty setting
            // gives ForceText, and any other value, such as "textile", gives ForceTextile.
            // Checklists are offered only on RedmineUp, PDF only when the public API is enabled,
            // and CRM only on EasyRedmine.
            Metadata = new ConnectionMetadata
            {
                DesctiptionFormat = shared.Shared.TextFormatting == "markdown" || shared.Shared.TextFormatting == "common_mark"
                    ? DesctiptionFormat.ForceMarkDown
                    : shared.Shared.TextFormatting == string.Empty ? DesctiptionFormat.ForceText : DesctiptionFormat.ForceTextile,
                TaskActualHours = true,
                UseProjectGeneratedIdentifier = true,
                TimeLogsIsSupported = true,
                TimeEntryActivityIsSupported = true,
                ChecklistsIsSupported = provider == ServiceProviders.RedmineUp,
                TaskDetailsAsPdfIsSupported = shared.Public.ApiEnabled,
                TaskVersionsIsSupported = true,
                TaskPrivateFlagIsSupported = true,
                EasyCRMSupported = IsEasyRedmine,
                ProjectCanChangeOnTaskDetails = true,
                ParentCanChangeOnTaskDetails = true,
                ProjectParentIsSupported = true,
                ProjectStatusIsSupported = true,
                ProjectPublicIsSupported = true,
                ProjectInheritMembersIsSupported = true,
                ProjectTrackerAndModulesIsSupported = true
            };

            Cache = new CacheData
            {
                ActivityNames = new CachedListImpl<TaskNames>(GetAllTasks, GetTaskNames),
                ProjectsNames = new CachedListImpl<ProjectNames>(GetAllProjectNames, GetProjectNames)
            };
            // The same cached list object, so every project name counts as visible and a refresh
            // of one is a refresh of the other.
            Cache.VisibleProjectsNames = Cache.ProjectsNames;

            // LoadDefaultNewActivity is a lambda, so TasksDetails is read at call time. An
            // EasyCrmService is built here whatever the distribution.
            Ui = new UiData
            {
                AccountInfo = AccountInfo,
                Metadata = Metadata,
                Cache = Cache,
                GetActivityDetails = GetActivityDetails,
                GetProjectDetails = GetProjectDetailsAsync,
                LoadDefaultNewActivity = () => TasksDetails.GetNewActivityDetails(),
                LoadDefaultNewProject = GetNewProjectDetailsAsync,
                CrmData = new CrmData { Get = new EasyCrmService(RestClient, this).Get },
                InlineEditData = new InlineEditData
                {
                    AccountInfo = AccountInfo,
                    GetActivity = GetActivityById,
                    InsertActivity = InsertActivity,
                    UpdateActivity = Tasks.UpdateActivity,
                    DeleteActivity = DeleteActivity,
                    GetProjectByName = GetProjectByName,
                    GetFromPredefined = GetPriorityByName
                }
            };

            // GetUsers here goes through the connection's own GetUsers, while AccountInfo.GetUsers
            // goes straight to Account.
            Sync = new SyncData
            {
                AccountInfo = AccountInfo,
                GetTasksModifiedFromSkipTop = GetUpdatedActivities,
                GetQueryTasksModifiedFromSkipTop = GetActivitesUpdated,
                GetExistedTaskIds = GetAllTasks,
                GetWatchedTaskIds = Tasks.GetWatchedTaskNames,
                GetTask = GetActivityById,
                GetUsers = GetUsers,
                GetCustomers = Account.GetCustomers,
                GetCalendar = Calendar.All,
                GetTasksInProject = Tasks.GetTasksInProject,
                GetNews = Account.GetNews,
                GetQueries = Account.GetQueries
            };

            _logger.Debug("Connected to {0} ({1}).", Settings.EasyProjectsRoot, provider);
        }

        /// <summary>
        /// The manager with the user's API key: the one in the settings, else the one the REST
        /// client reads with the user name and password. Its requests are logged and their 401, 403,
        /// 404 and 429 answers become the services' exceptions, as the REST client's are.
        /// </summary>
        private async System.Threading.Tasks.Task<RedmineManager> CreateManager()
        {
            // With UseApiKey the key from the settings is used as it is.
            var apiKey = Settings.ApiKey;
            if (!Settings.UseApiKey)
            {
                // Without an API key the REST client reads the current user, so the user name and
                // password must already be able to sign in.
                var current = (await RestClient.Get<CurrentUserWrapper>()).User;
                // Takes the user's ApiKey first, else the value of the token whose Action is
                // "api"; with neither of them the key stays null.
                apiKey = current?.ApiKey ?? current?.Tokens?.Find(x => x.Action == "api")?.Value;
            }

            // A new LoggedHttpMessageHandler over its own HttpClientHandler, so the manager's
            // requests are logged and mapped to the same exceptions as the REST client's.
            return new RedmineManager(Settings.EasyProjectsRoot.AbsoluteUri, apiKey,
                new LoggedHttpMessageHandler(new HttpClientHandler(), _telemetryProvider));
        }
    }
}
