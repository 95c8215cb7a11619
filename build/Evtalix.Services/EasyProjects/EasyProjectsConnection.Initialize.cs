/*
 * Connects the application to an EasyProjects account and maps the service's attachment and event
 * records to the application's model types. The constructor stores its dependencies and upgrades
 * an http root on the hosted service to https before calling Invalidate. Initialize sets
 * process-wide HTTP options and builds the lazy REST client. It then checks the connection and
 * reads account info. Last, it publishes delegate bundles (Metadata, Cache, Ui, Sync, Tests) that
 * convert string ids to ints and call back into this connection. GetActivityDetails builds an
 * editable view of one activity from local functions that capture that activity and one shared
 * project-members request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Client;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Services.Events;
using Caliburn.Micro;
using Newtonsoft.Json;
using NLog;
using Event = Evtalix.EasyProjects.Client.Model.Event;
using Project = Evtalix.Model.Project;
using TaskStatus = Evtalix.Model.TaskStatus;
using Task = System.Threading.Tasks.Task;
using Attachment = Evtalix.Model.Attachment;
using User = Evtalix.Model.User;
using ProjectMember = Evtalix.Model.ProjectMember;
using TaskAssignee = Evtalix.Model.TaskAssignee;
using Message = Evtalix.Model.Message;
using TimeEntry = Evtalix.Model.TimeEntry;
using CustomField = Evtalix.Model.CustomField;
using TaskAttachment = Evtalix.EasyProjects.Client.Model.TaskAttachment;
using ProjectAttachment = Evtalix.EasyProjects.Client.Model.ProjectAttachment;

namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        #region attachments
        /// <summary>
        /// Queries the project's attachments and then the account's users, one after the other. It
        /// maps each attachment with its uploader's name, so each call makes two requests.
        /// </summary>
        public async Task<IList<Attachment>> GetAttachmentsFromProject(int projectId)
        {
            var attachments =
                await
                    Client.Query<ProjectAttachment>().FilterByEqual(x => x.ProjectID, projectId).Execute();

            var users = (await EpAccount.GetUsers());

            // MapAttachment finds the uploader with Single, so an attachment whose UserID matches
            // no user, or more than one, throws InvalidOperationException and the whole list
            // fails.
            return attachments.Select(a => MapAttachment(a, users)).ToList();
        }

        /// <summary>
        /// Same flow as GetAttachmentsFromProject, but for task attachments, whose mapped results
        /// also carry a TaskId.
        /// </summary>
        public async Task<IList<Attachment>> GetAttachmentsFromTask(int taskId)
        {
            var attachments =
                await
                Client.Query<TaskAttachment>()
                    .FilterByEqualIfNotNull(x => x.TaskID, taskId)
                    .Execute();

            var users = (await EpAccount.GetUsers());

            return attachments.Select(a => MapAttachment(a, users)).ToList();
        }

        /// <summary>
        /// Numeric ids become string ids through ToStringId, while UserId is copied in its raw
        /// form. The user lookup compares the string form of UserID with each User.Id.
        /// </summary>
        Attachment MapAttachment(TaskAttachment a, IList<User> users)
        {
            var result = new Attachment
                             {
                                 Id = a.TaskAttachmentID.ToStringId(),
                                 Description = a.Description,
                                 ProjectId = a.ProjectID.ToStringId(),
                                 TaskId = a.TaskID.ToStringId(),
                                 PostDate = a.UploadDate,
                                 UserId = a.UserID,
                                 FileType = a.FileType,
                                 FileName = a.FileName,
                                 FileLength = a.FileLength,
                                 UserName = users.Single(u => u.Id == a.UserID.ToStringId()).Name
                             };

            // The lambda captures the mapped object itself, so a download reads that attachment's
            // fields as they are when GetAsStream is invoked.
            result.GetAsStream = async () => await GetAsStream(result);

            return result;
        }

        /// <summary>
        /// Same mapping as the task variant, except that TaskId is left unset because a project
        /// attachment has no task.
        /// </summary>
        Attachment MapAttachment(ProjectAttachment a, IList<User> users)
        {
            var result = new Attachment
            {
                Id = a.ProjectAttachmentID.ToStringId(),
                Description = a.Description,
                ProjectId = a.ProjectID.ToStringId(),
                PostDate = a.UploadDate,
                UserId = a.UserID,
                FileType = a.FileType,
                FileName = a.FileName,
                FileLength = a.FileLength,
                UserName = users.Single(u => u.Id == a.UserID.ToStringId()).Name
            };

            result.GetAsStream = async () => await GetAsStream(result);

            return result;
        }

        #endregion

        #region calendar

        /// <summary>
        /// A null CreatorID from the server becomes -1, the same fallback that AllEvents uses.
        /// </summary>
        public async Task<Model.Event> Get(int eventId)
        {
            var result = await Client.Get<Event>(eventId);
            return new Model.Event
            {
                Id = result.EventID.ToStringId(),
                Name = result.Name,
                Description = result.Description,
                StartDate = result.StartDate,
                EndDate = result.EndDate,
                CreatorId = result.CreatorID ?? -1
            };
        }

        /// <summary>
        /// Posts the event and writes the server-assigned EventID back onto the caller's object, so
        /// after the await the caller's event carries its new string id.
        /// </summary>
        public async Task Insert(Model.Event @event)
        {
            var result = await Client.Post(new Event
            {
                EventID = @event.Id.ToId(),
                Name = @event.Name,
                Description = @event.Description,
                StartDate = @event.StartDate,
                EndDate = @event.EndDate,
                CreatorID = @event.CreatorId
            });
            @event.Id = result.EventID.ToStringId();
        }

        /// <summary>
        /// Sends a PUT keyed by the string id, with a body whose EventID is the ToId form of that
        /// id. The client task is returned unawaited.
        /// </summary>
        public Task Update(Model.Event @event)
        {
            return Client.Put(@event.Id, new Event
            {
                EventID = @event.Id.ToId(),
                Name = @event.Name,
                Description = @event.Description,
                StartDate = @event.StartDate,
                EndDate = @event.EndDate,
                CreatorID = @event.CreatorId
            });
        }

        /// <summary>
        /// Reads every event ordered by EventID through ExecutePaged, mapping each with the same
        /// null-creator-to-minus-one rule as Get.
        /// </summary>
        public async Task<IList<Model.Event>> AllEvents()
        {
            var result = await Client.Query<Event>().OrderBy(x => x.EventID).ExecutePaged(true);
            return result.Select(e => new Model.Event
                                          {
                                              Id = e.EventID.ToStringId(),
                                              Name = e.Name,
                                              Description = e.Description,
                                              StartDate = e.StartDate,
                                              EndDate = e.EndDate,
                                              CreatorId = e.CreatorID ?? -1
                                          }).ToList();
        }

        public Task DeleteEvent(int id)
        {
            return Client.Delete<Event>(id);
        }

        #endregion

        /// <summary>
        /// Only stores dependencies and adjusts the root URL. The REST client is built later, in
        /// Initialize.
        /// </summary>
        public EasyProjectsConnection(ClientSettings settings,
                                      IEventAggregator eventAggregator,
                                      ISettingsProvider<ServiceSettings> tasksSettingsProvider,
                                      IUrlService urlService,
                                      ICredentials credentials,
                                      ITelemetryProvider telemetryProvider)
            : base(settings)
        {
            _eventAggregator = eventAggregator;
            _tasksSettingsProvider = tasksSettingsProvider;
            _urlService = urlService;
            _credentials = credentials;
            _telemetryProvider = telemetryProvider;

            _logger.Trace("Constructed.");

            // Any exception while inspecting or rewriting the root, such as a missing Uri, is
            // logged and construction carries on with the settings unchanged.
            try
            {
                var easyprojectsRootUrl = Settings;
                // Only hosts ending in the hosted-service suffix are considered, compared in lower
                // case, and only when the scheme is http.
                if (easyprojectsRootUrl.EasyProjectsRoot.Host.ToLower().EndsWith("go.easyprojects.net"))
                {
                    if (easyprojectsRootUrl.EasyProjectsRoot.Scheme?.ToLower() == "http")
                    {
                        var s = easyprojectsRootUrl.EasyProjectsRoot.OriginalString;
                        s = s.Remove(0, 4).Insert(0, "https");

                        easyprojectsRootUrl.EasyProjectsRoot = new Uri(s);
                        _logger.Debug("Forced to use https.");
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "An error while forcing EasyProjects HTTPS");
            }

            // Runs after the scheme rewrite, so it works from the adjusted root.
            Invalidate();
        }

        /// <summary>
        /// Calls such as GetUsers and GetAccountInfo go through this virtual property, so a derived
        /// type can redirect them to another connection object.
        /// </summary>
        internal virtual EasyProjectsConnection EpAccount => this;

        /// <summary>
        /// Within this file _client is assigned only in Initialize, so Client depends on Initialize
        /// having run.
        /// </summary>
        internal EpRestApi Client => _client.Value;

        /// <summary>
        /// Returns EasyProjects for any address, including null.
        /// </summary>
        public override ServiceProviders GetServiceProvider(Uri addressUri)
        {
            return ServiceProviders.EasyProjects;
        }

        protected override async Task Initialize()
        {
            var settings = Settings;
            // These ServicePointManager values are process-wide. They enable TLS 1.0 through 1.2
            // and turn off the 100-continue handshake. They also release idle service points after
            // 100000 ms (100 s) and allow 3 concurrent connections per host for service points
            // created afterwards.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                   | SecurityProtocolType.Tls11
                                                   | SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.MaxServicePointIdleTime = 100000;
            ServicePointManager.DefaultConnectionLimit = 3;

            // Copies only these four values into a new ClientSettings, so the REST client is built
            // from a snapshot taken at this point.
            var epSetting = new ClientSettings
                                {
                                    EasyProjectsRoot = settings.EasyProjectsRoot,
                                    UserName = settings.UserName,
                                    Password = settings.Password,
                                    UseWindowsCredential = settings.UseWindowsCredential
                                };

            // Each Initialize replaces the client. The Lazy builds it on first access, which is
            // the IsConnected call right below.
            _client = new Lazy<EpRestApi>(() => new EpRestApi(epSetting, _credentials, _telemetryProvider));

            // If this throws, Initialize stops before AccountInfo, Metadata and the delegate
            // bundles are assigned.
            await Client.IsConnected();

            AccountInfo = await EpAccount.GetAccountInfo();

            ReportABugAppender.Service = ServiceProviders.EasyProjects;
            // The account's build version is attached to bug reports and, when a telemetry
            // provider was given, to telemetry.
            ReportABugAppender.ServiceVersion = AccountInfo.BuildVersion;

            _telemetryProvider?.InitFromServiceVersion(ReportABugAppender.Service.ToString(),
                AccountInfo.BuildVersion);

            // Tells the shared UI which features this service has. For example, descriptions are
            // always HTML and time logs are supported without an activity field. Projects have
            // dates and status but no parent, public flag or inherited members.
            Metadata = new ConnectionMetadata
            {
                DesctiptionFormat = DesctiptionFormat.ForceHtml,
                TaskHoursLeft = true,
                SubTasksEstimatedHours = true,
                TaskActualCompleted = true,
                TaskDuration = true,
                TaskActualHours = true,
                TaskAssigneeRole = true,
                TaskBillingSettingsIsSupported = true,
                AutoAssigneedCurrentToProject = true,
                UseProjectGeneratedIdentifier = false,
                TimeLogsIsSupported = true,
                TimeEntryActivityIsSupported = false,
                IsBillableSupported = true,
                ProjectCanChangeOnTaskDetails = false,
                ProjectAttachmentsIsSupported = true,
                ProjectDatesIsSupported = true,
                ProjectStatusIsSupported = true,
                ProjectParentIsSupported = false,
                ProjectPublicIsSupported = false,
                ProjectInheritMembersIsSupported = false,
                ProjectTrackerAndModulesIsSupported = false
            };

            // Each cached list takes a loader for the full list and a per-key loader that converts
            // the string key to an int id before fetching one item.
            Cache = new CacheData
            {
                ActivityNames = new CachedListImpl<TaskNames>(GetTasksNames, async key => await GetTasksName(key.ToId())),
                ProjectsNames =
                    new CachedListImpl<ProjectNames>(GetProjectNames, async key => ProjectNames.MapFrom(await GetProject(key.ToId())))
            };
            // The project names read are already those the settings show.
            Cache.VisibleProjectsNames = Cache.ProjectsNames;

            // The UI sees only string ids. Each delegate here converts them with ToId before
            // calling the int-based methods of this connection.
            Ui = new UiData
            {
                AccountInfo = AccountInfo,
                Metadata = Metadata,
                LoadDefaultNewActivity = LoadDefaultNewActivity,
                LoadDefaultNewProject = LoadDefaultNewProject,
                GetProjectDetails = id => GetProjectDetails(id.ToId()),
                GetActivityDetails = id => GetActivityDetails(id.ToId()),
                ReOpenClosedProject = async p => await ReOpenClosedProject(await GetProject(p.Id.ToId())),
                QbData = new QbData
                {
                    GetTimeLogs = (from, to) => GetTimeLogs(@from, to),
                    AccountInfo = AccountInfo,
                    GetCustomers = GetCustomers,
                    Projects = new CachedListImpl<Project>(
                                   async () => (await GetProjects()).Select(Map).ToList(),
                                   key => GetProject(key.ToId())),
                    Tasks = new CachedListImpl<Activity>(async () => (await GetTasksModifiedFromSkipTop(null)).Item1,
                                               key => GetActivity(key.ToId()))
                },
                Cache = Cache,
                InlineEditData = new InlineEditData
                {
                    AccountInfo = AccountInfo,
                    GetActivity = id => GetActivity(id.ToId()),
                    InsertActivity = task => Insert(task),
                    UpdateActivity = Update,
                    DeleteActivity = Delete,
                    GetProjectByName = async n => await Cache.ProjectsNames.GetByName(n),
                    GetFromPredefined = async priority =>
                    {
                        // Loads the priority list and the default priority on every call. Normal
                        // and Default both return the default. Low and High look for a priority
                        // named "low" or "high" in any letter case and fall back to the default.
                        // For example, with priorities named Urgent and High, High returns High
                        // and Low returns the default.
                        var priorities = await GetTaskPriorities();
                        var normal = await GetDefaultPriority();
                        switch (priority)
                        {
                            case Priorities.Normal:
                                return normal;
                            case Priorities.Low:
                                return priorities.FirstOrDefault(x => x.Name.ToLower() == "low") ?? normal;
                            case Priorities.Default:
                                return normal;
                            case Priorities.High:
                                return priorities.FirstOrDefault(x => x.Name.ToLower() == "high") ?? normal;
                            default:
                                throw new ArgumentOutOfRangeException(nameof(priority), priorities, null);
                        }
                    },
                    MarkAsDone = async id =>
                    {
                        // The Edit notification is published only after the server call completes,
                        // so listeners refresh a task whose done state has already been saved.
                        await Client.SetActivityWorkIsDoneForCurrentUser(id, true);
                        _eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(id, EntityEventType.Edit));
                        return;
                    }
                }
            };
            // Sync delegates convert string ids as well. The news id goes through ToNullableId
            // instead of ToId, and modified tasks are requested with a fixed second argument of
            // 50.
            Sync = new SyncData
            {
                GetTask = id => GetActivity(id.ToId()),
                GetCalendar = AllEvents,
                GetNews = lastId => GetNews(lastId.ToNullableId()),
                GetCustomers = GetCustomers,
                GetUsers = GetUsers,
                GetTasksModifiedFromSkipTop = async dt => await GetTasksModifiedFromSkipTop(dt, 50),
                GetExistedTaskIds = GetTasksNames,
                GetMessagesFromDate = GetMessagesFromDate,
                GetTasksInProject = id => GetTasksInProject(id.ToId())
            };
            // Tests reach entities through these delegates. Projects.All always throws
            // NotSupportedException, so test code gets a project through GetAnyTestProject.
            Tests = new TestsData
            {
                Activities = new EntityData<Activity>
                {
                    All = async () => (await GetTasksModifiedFromSkipTop(null)).Item1,
                    Get = GetActivity,
                    Insert = task => Insert(task),
                    Delete = Delete,
                    Update = Update
                },
                Projects = new EntityData<Project>
                {
                    All = () => { throw new NotSupportedException("использовать GetAnyTestProject"); },
                    Get = GetProject,
                    Insert = Insert,
                    Delete = Delete,
                    Update = UpdateProject
                },
                AddMembers = AddMembers,
                GetAnyTestProject = GetAnyTestProject,
                CustomFields = new EntityData<CustomFieldMetadata>
                {
                    All = async () => await GetActivityCustomFields()
                },
                GetAllTaskStatuses = GetTaskStatuses
            };

            // Logged only after every bundle has been assigned.
            _logger.Debug("Connected.");
        }

        /// <summary>
        /// Mutates the caller's project by setting its status to the default project status, then
        /// saves it with UpdateProject.
        /// </summary>
        public async Task ReOpenClosedProject(Project project)
        {
            project.ProjectStatusId = (await GetDefaultProjectStatus()).Id;
            await UpdateProject(project);
        }

        /// <summary>
        /// Метод необходим, чтобы существующая задача запихнула себе уже заполненное описание по задаче.
        /// </summary>
        /// <param name="activityId">Id задачи</param>
        /// <returns>Детальное описание задачи</returns>
        protected async Task<ActivityDetails> GetActivityDetails(int activityId)
        {
            // The activity and then its project load in sequence. The members request starts on
            // the thread pool without being awaited, so it runs alongside the lookups below. That
            // one task is shared by the assignee, message and custom-field parts, so they reuse a
            // single fetch.
            var activity = await GetActivity(activityId);
            var project = await GetProject(activity.ProjectId.ToId());
            var members = Task.Run((Func<Task<IList<ProjectMember>>>)GetEasyProjectMembers);
            UpdateCustomFieldVisibilityForRestrict(activity.CustomFields, project.PortfolioId);
            // The category, type, status and priority lists are awaited in turn while the
            // initializer runs. Done and UnDone set the work-done flag for the current user only.
            var details = new ActivityDetails
            {
                IsNew = false,
                Activity = activity,
                HasTimeTracking = true,
                AccountInfo = AccountInfo,
                AvailableTaskCategories = await GetTaskCategories(),
                AvailableTaskTypes = (await GetTaskTypes()).ToList(),
                AvailableTaskStatuses = await GetTaskStatuses(activity.TaskTypeId.ToId()),
                AvailablePriorities = await GetTaskPriorities(),
                IsMultiAssigneeSupported = true,
                IsTaskTypeModifySupported = true,
                Assignees = new ActivityDetails.ActivityAssigneesData
                {
                    All = EpGetTaskAssignees,
                    Available = GetMembers,
                    Add = AddAssignee,
                    Remove = RemoveAssignee,
                    Done = () => EpAssigneesWorkIsDone(activity.Id, true),
                    UnDone = () => EpAssigneesWorkIsDone(activity.Id, false)
                },
                Messages = new MessagesData
                {
                    All = EpGetTaskMessages,
                    Post = EpPostMessage,
                    Remove = EpRemoveMessage
                },
                Attachments = new SubEntityData<Attachment, Activity>(activity)
                {
                    All = EpGetTaskAttachments,
                    Insert = EpPostAttachment,
                    InsertChilds = InsertChilds,
                    Delete = EpDeleteAttachment
                },
                CreateThisActivityWithAutoInserted = FunctionForCreateNewActivityWithAutoAndAssigneed
            };
            // After the update the note and the files gathered for it (a reply to a linked mail, the
            // details' Edit Note) go up as the activity's message and attachments.
            details.UpdateActivity = async () =>
            {
                // The activity is saved first, the note is posted only if non-empty, and then the
                // new attachments are uploaded. If the update throws, neither the note nor the
                // files are sent.
                await Update(activity);
                if (!string.IsNullOrEmpty(details.NewNote)) await PostMessage(activity, details.NewNote);
                await InsertChilds(activity.Id, details.AttachsToSubmit);
            };
            details.TimeLogs = new ActivityDetails.ActivityTimeLogsData(details)
            {
                All = new Func<Task<IList<TimeEntry>>>(async () =>
                {
                    // Logs are sorted by numeric id, newest first. details.TimeLogs is read when
                    // All runs, after the assignment completes, so AddAccumulates finds the
                    // object.
                    var result = (await GetTimeLogs(null, null, activityId))
                                       .OrderByDescending(n => n.Id.ToId())
                                       .ToList();
                    return details.TimeLogs.AddAccumulates(result);
                }), Insert = TimeEntryInsert,
                    Delete = TimeEntryDelete
            };

            details.History = GetJournal;

            // These handlers reuse the project and members task loaded at the start of this method
            // rather than reloading them for the new project.
            activity.IfChanged(p => p.ProjectId)
               .Do(a =>
               {
                   details.Assignees.Members = members;
                   details.CustomFields.Data = GetEasyCustomFields(activity, project, members);
                   // A field restricted to portfolios 3 and 5 is returned for a project in
                   // portfolio 4, but not for one in portfolio 3. When IsEmptyOrNullId is true for
                   // the project's portfolio, every restricted field is returned.
                   details.RestrictCustomFields = () => GetRestrictedEasyCustomFields(project);
                   details.Messages.Users = members;
               });

            activity.IfChanged(p => p.TaskTypeId)
               .Do(async a => details.AvailableTaskStatuses = await GetTaskStatuses(a.TaskTypeId.ToId()));

            // A billing-type change recomputes field visibility from the changed activity a,
            // against the same project.
            activity.IfChanged(p => p.BillingType)
               .Do(a => details.CustomFields.Data = GetEasyCustomFields(a, project, members));

            // The local functions below are still reachable after this return, because C# local
            // functions are usable anywhere in their enclosing method.
            return details;

            // What the details above reach the server with, for this activity.
            Task<IList<ProjectMember>> GetEasyProjectMembers() => this.GetMembers(activity.ProjectId.ToId());
            // Returns the members task already started, while GetEasyProjectMembers calls
            // this.GetMembers(int) for a new request.
            Task<IList<ProjectMember>> GetMembers() => members;
            Task<IList<TaskAssignee>> EpGetTaskAssignees() => GetAssignees(activity.Id.ToId(), members);
            Task AddAssignee(ProjectMember[] x) => AddAssignees(activity.Id.ToId(), activity.ProjectId.ToId(), x);
            Task RemoveAssignee(TaskAssignee x) => DeleteAssignee(x);
            // Converts the activity's string id with ToId and sets the flag for the current user
            // only.
            Task EpAssigneesWorkIsDone(string id, bool done) => Client.SetActivityWorkIsDoneForCurrentUser(id.ToId(), done);
            async Task<IList<Message>> EpGetTaskMessages() => (await GetMessages(activity)).ToList();
            Task EpPostMessage(Message x) => PostMessage(activity, x.MessageText);
            Task EpRemoveMessage(Message x) => DeleteMessage(x);
            Task<IList<Attachment>> EpGetTaskAttachments() => GetAttachmentsFromTask(activity.Id.ToId());
            Task EpPostAttachment(Attachment x)
            {
                // Binds the attachment to this activity before inserting it.
                x.TaskId = activity.Id;
                return Insert(x);
            }
            // The details' save and then its attachments tab hand over the same new files: each goes up once.
            async Task InsertChilds(string id, List<Attachment> childs)
            {
                // Only attachments flagged IsNew are uploaded. If InsertAll throws, the flags stay
                // set and the same files are sent on the next call.
                var news = childs.Where(x => x.IsNew).ToList();
                news.ForEach(x => x.TaskId = id);
                await InsertAll(news.ToArray());
                news.ForEach(x => x.IsNew = false);
            }
            Task EpDeleteAttachment(Attachment x) => Delete(x);
            // Inserts this activity and passes afterInserted through to Insert.
            Task FunctionForCreateNewActivityWithAutoAndAssigneed(Func<int, Task> afterInserted) => Insert(activity, afterInserted);
            Task TimeEntryInsert(TimeEntry x) => PostTimeLog(activity.Id.ToId(), x);
            Task TimeEntryDelete(TimeEntry x) => DeleteTimeLog(x);
            Task<IList<JournalItem>> GetJournal() => GetActivityJournal(activity);
            // The activity's fields as shown for its task type and the project's portfolio.
            Task<IList<CustomField>> GetEasyCustomFields(Activity a, Project p, Task<IList<ProjectMember>> m)
            {
                // Task-type visibility is applied first and portfolio restriction second. The
                // activity's own CustomFields list is changed in place and returned.
                UpdateCustomFieldVisibilityForTaskType(a.CustomFields, (Evtalix.Model.Enums.TaskTypeID?)a.TaskTypeId.ToNullableId());
                UpdateCustomFieldVisibilityForRestrict(a.CustomFields, p.PortfolioId);
                return Task.FromResult<IList<CustomField>>(a.CustomFields);
            }
            // The activity's fields restricted to other portfolios than the project's.
            Task<IList<CustomField>> GetRestrictedEasyCustomFields(Project p) =>
                Task.FromResult<IList<CustomField>>(activity.CustomFields
                    .Where(x => x.IsRestricted && (p.PortfolioId.IsEmptyOrNullId() || !x.RestrictedValues.Contains(p.PortfolioId.Value)))
                    .ToList());
        }
    }
}
