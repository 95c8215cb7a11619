/*
 * Connects the app's project and task model to the EasyProjects REST API through Client, turning
 * API records into model objects. Lookup lists such as statuses, priorities, types, categories,
 * users, roles and custom fields are held in AsyncLazy fields, so each is fetched once, on first
 * await, and all waiting callers share that one fetch. InvalidateCache replaces these fields with
 * fresh lazies, which is how cached data is refreshed, and it has to have run before any getter
 * awaits them. The current user depends on the cached users, which in turn read the cached roles,
 * so the first await of the current user can start all three fetches. Customers, portfolios and
 * attachments are not cached: every call goes to the API.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Settings;
using Evtalix.EasyProjects.Client;
using Caliburn.Micro;
using EpServiceClient = Evtalix.EasyProjects.Client;
using EpStatus = Evtalix.EasyProjects.Client.Model;
using NLog;
using Nito.AsyncEx;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        /// <summary>
        /// Lookup caches, assigned in InvalidateCache; each public getter simply awaits its field,
        /// and the matching *Internal method holds the API call and mapping.
        /// </summary>
        private AsyncLazy<IList<ProjectStatus>> _projectStatuses;
        private AsyncLazy<IList<Model.TaskStatus>> _taskStatuses;
        private AsyncLazy<IList<Priority>> _priorities;
        private AsyncLazy<IList<Category>> _categories;
        private AsyncLazy<IList<TaskType>> _taskTypes;
        private AsyncLazy<IList<User>> _users;
        private AsyncLazy<IList<Role>> _roles;
        private AsyncLazy<IList<CustomFieldMetadata>> _customFields;
        private AsyncLazy<User> _currentUser;

        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsProvider<ServiceSettings> _tasksSettingsProvider;
        private readonly IUrlService _urlService;
        private readonly ICredentials _credentials;
        private readonly ITelemetryProvider _telemetryProvider;

        /// <summary>
        /// API client wrapper, created lazily on first use.
        /// </summary>
        private Lazy<EpServiceClient.EpRestApi> _client;

        /// <summary>
        /// Resets both the lookup caches and the media cache in one call.
        /// </summary>
        private void Invalidate()
        {
            InvalidateCache();
            InvalidateMediaCache();
        }

        /// <summary>
        /// Swapping in new AsyncLazy instances does not fetch anything yet; each list is reloaded
        /// from the API only when something next awaits it, and a fetch already in progress on an
        /// old instance still completes for its own awaiters.
        /// </summary>
        public void InvalidateCache()
        {
            _projectStatuses = new AsyncLazy<IList<ProjectStatus>>(async () => await GetProjectStatusesInternal());
            _taskStatuses = new AsyncLazy<IList<Model.TaskStatus>>(async () => await GetTaskStatusesInternal());
            _priorities = new AsyncLazy<IList<Priority>>(async () => await GetTaskPrioritiesInternal());
            _taskTypes = new AsyncLazy<IList<TaskType>>(async () => await GetTaskTypesInternal());
            _categories = new AsyncLazy<IList<Category>>(async () => await GetTaskCategoriesInternal());
            _users = new AsyncLazy<IList<User>>(async () => await GetUsersInternal());
            _roles = new AsyncLazy<IList<Role>>(async () => await GetRolesInternal());
            _customFields = new AsyncLazy<IList<CustomFieldMetadata>>(async () => await GetActivityCustomFieldsInternal());
            // Reads _users when the lambda runs, so it always resolves against the current users
            // cache; Single throws if the API's current user id matches no cached user or more
            // than one.
            _currentUser = new AsyncLazy<User>(async () =>
            {
                var currentUser = await Client.GetCurrentUser();

                var users = await _users;

                return users.Single(x => x.Id == currentUser.UserID.ToStringId());
            });
        }

        public void InvalidateMediaCache()
        { }

        /// <summary>
        /// Picks the default by the server's internal id rather than by name, and returns null if
        /// no priority carries that id.
        /// </summary>
        public async Task<Priority> GetDefaultPriority()
        {
            var priorities = await _priorities;

            return priorities.FirstOrDefault(p => p.InternalPriorityId == 0); // 0 - Normal, irregardless of lang
        }
        
        /// <summary>
        /// Statuses are defined per task type, so the match needs both fields; for typeId 3 it
        /// returns the status whose TaskTypeId is 3 and whose internal id is 0, or null if that
        /// type has none.
        /// </summary>
        public async Task<Model.TaskStatus> GetDefaultTaskStatus(int typeId)
        {
            var statuses = await _taskStatuses;

            return statuses.FirstOrDefault(p => p.TaskTypeId == typeId && p.InternalTaskStatusId == 0); // 0 - Open, irregardless of lang
        }

        /// <summary>
        /// Same lookup as GetDefaultTaskStatus but for the internal closed status of the given
        /// type; null when absent.
        /// </summary>
        public async Task<Model.TaskStatus> GetDefaultClosedTaskStatus(int typeId)
        {
            var statuses = await _taskStatuses;

            return statuses.FirstOrDefault(p => p.TaskTypeId == typeId && p.InternalTaskStatusId == 1); // 1 - Closed, irregardless of lang
        }
        
        public async Task<ProjectStatus> GetDefaultProjectStatus()
        {
            var statuses = await _projectStatuses;

            return statuses.FirstOrDefault(p => p.InternalProjectStatusId == 0); // 0 - Open, irregardless of lang
        }

        public async Task<ProjectStatus> GetDefaultClosedProjectStatus()
        {
            var statuses = await _projectStatuses;

            return statuses.FirstOrDefault(p => p.InternalProjectStatusId == 1); // 1 - Closed, irregardless of lang
        }
        
        /// <summary>
        /// Warms the lookup caches in parallel first, so the later GetCurrentUser await and the
        /// delegates handed out below find their data already loaded.
        /// </summary>
        public async Task<Model.AccountInfo> GetAccountInfo()
        {
            _logger.Debug("Loading account info");

            await Task.WhenAll(GetCurrentUser(), GetUsers(), GetTaskStatuses(), GetTaskPriorities(), GetTaskTypes(), GetProjectStatuses());

            EpStatus.AccountInfo accountInfo = await Client.Get<EpStatus.AccountInfo>();

            // GetUsers is backed by the cache, while GetCustomers calls the API on every
            // invocation; the default status delegates convert their first argument with ToId and
            // ignore the second.
            return new Model.AccountInfo
            {
                ApplicationRoot = accountInfo.ApplicationRoot,
                BuildVersion = accountInfo.BuildVersion,
                Company = accountInfo.Company,
                IsEnterpriseLicense = accountInfo.IsEnterpriseLicense,
                MaxUsersCount = accountInfo.MaxUsersCount,
                Email = accountInfo.Email,
                CurrentUser = await GetCurrentUser(),
                GetUsers = GetUsers,
                GetCustomers = GetCustomers,
                DefaultTaskStatus = (s, w) => GetDefaultTaskStatus(s.ToId()),
                DefaultClosedTaskStatus = (s, w) => GetDefaultClosedTaskStatus(s.ToId()),
            };
        }

        /// <summary>
        /// Returns the stream from the API response directly, without copying it.
        /// </summary>
        public async Task<Stream> GetCompanyLogo()
        {
            return (await Client.Get<EpStatus.CompanyLogo>()).Stream;
        }

        public async Task<User> GetCurrentUser()
        {
            return await _currentUser;
        }

        /// <summary>
        /// The cached Role model keeps only id, name and description, so the role is fetched from
        /// the API by the user's RoleId to read CanCreateProjects.
        /// </summary>
        public async Task<AccountPermisssion> GetPermissions()
        {
            var user = await GetCurrentUser();

            EpStatus.Role role = await Client.Get<EpStatus.Role>(user.RoleId);

            return new AccountPermisssion
            {
                CanCreateProjects = role.CanCreateProjects
            };
        }

        public async Task<IList<ProjectStatus>> GetProjectStatuses()
        {
            return await _projectStatuses;
        }

        /// <summary>
        /// Maps API project statuses to the model, converting numeric ids to string ids with
        /// ToStringId.
        /// </summary>
        public async Task<IList<ProjectStatus>> GetProjectStatusesInternal()
        {
            var statuses = await Client.All<EpStatus.ProjectStatus>();

            return statuses.Select(s => new ProjectStatus
            {
                Name = s.Name,
                Id = s.ProjectStatusID.ToStringId(),
                InternalProjectStatusId = s.InternalProjectStatusID,
                LastModificationDate = s.LastModificationDate,
                TreatAsCompleted = s.TreatAsCompleted
            }).ToList();
        }

        public async Task<IList<Model.TaskStatus>> GetTaskStatuses()
        {
            return await _taskStatuses;
        }

        /// <summary>
        /// An empty type id falls back to the first cached task type, so callers without a type
        /// still receive one type's statuses; the result is a new filtered list, not the cached
        /// one.
        /// </summary>
        public async Task<IList<Model.TaskStatus>> GetTaskStatuses(int taskTypeId)
        {
            if (taskTypeId.IsEmptyId())
            {
                var firstType = (await GetTaskTypes()).FirstOrDefault();
                taskTypeId = (firstType?.Id).ToId();
            }

            return (await _taskStatuses).Where(x => x.TaskTypeId == taskTypeId).ToList();
        }

        /// <summary>
        /// TaskTypeId is kept on each status because GetTaskStatuses and the default-status lookups
        /// filter on it; a missing IsIconEmpty becomes false.
        /// </summary>
        protected async Task<IList<Model.TaskStatus>> GetTaskStatusesInternal()
        {
            var statuses = await Client.All<EpStatus.TaskStatus>();

            return statuses.Select(it => new Model.TaskStatus
            {
                Id = it.TaskStatusID.ToStringId(), 
                Name = it.Name,
                TreatAsCompleted = it.TreatAsCompleted,
                TreatAsHold = it.TreatAsHold,
                RequiresApproval = it.RequiresApproval,
                InternalTaskStatusId = it.InternalTaskStatusID,
                LastModificationDate = it.LastModificationDate,
                IsIconEmpty = it.IsIconEmpty.GetValueOrDefault(),
                TaskTypeId = it.TaskTypeID
            }).ToList();
        }
        
        /// <summary>
        /// A MemoryStream is copied out directly; any other stream is read into a new MemoryStream
        /// presized to the stream's Length before copying.
        /// </summary>
        private async Task<byte[]> StreamToArray(Stream stream)
        {
            var ms = stream as MemoryStream;
            if (ms != null)
            {
                return ms.ToArray();
            }

            ms = new MemoryStream((int)stream.Length);

            await stream.CopyToAsync(ms);

            return ms.ToArray();
        }

        public async Task<IList<Priority>> GetTaskPriorities()
        {
            return await _priorities;
        }

        /// <summary>
        /// Sorted ascending by PriorityOrder before mapping, so the cached list follows the
        /// server's priority order.
        /// </summary>
        protected async Task<IList<Priority>> GetTaskPrioritiesInternal()
        {
            var priorities = await Client.All<EpStatus.Priority>();

            return priorities
                .OrderBy(priority => priority.PriorityOrder)            
                .Select(it => new Priority
                {
                    Id = it.PriorityID.ToStringId(), 
                    Name = it.Name, 
                    PriorityOrder = it.PriorityOrder,
                    InternalPriorityId = it.InternalPriorityID,
                }).ToList();
        }

        /// <summary>
        /// Not cached; each call lists portfolios from the API again.
        /// </summary>
        public async Task<IList<Portfolio>> GetPortfolios()
        {
            var portfolios = await Client.All<EpStatus.Portfolio>();

            return portfolios.Select(it => new Portfolio
            {
                Id = it.PortfolioID.ToStringId(),
                Name = it.Name,
                Description = it.Description
            }).ToList();
        }

        public async Task<IList<TaskType>> GetTaskTypes()
        {
            return await _taskTypes;
        }

        protected async Task<IList<TaskType>> GetTaskTypesInternal()
        {
            var types = await Client.All<EpStatus.TaskType>();

            return types.Select(it => new TaskType
            {
                Id = it.TaskTypeID.ToStringId(),
                Name = it.Name
            }).ToList();
        }

        public async Task<IList<Category>> GetTaskCategories()
        {
            return await _categories;
        }

        protected async Task<IList<Category>> GetTaskCategoriesInternal()
        {
            var categories = await Client.All<EpStatus.Category>();

            return categories.Select(it => new Category
            {
                Id = it.CategoryID.ToStringId(), 
                Name = it.Name
            }).ToList();
        }

        /// <summary>
        /// Not cached; each call lists customers from the API and maps them through
        /// MapCustomerToModel.
        /// </summary>
        public async Task<IList<Customer>> GetCustomers()
        {
            var customers = await Client.All<EpStatus.Customer>();

            return customers
                .Select(MapCustomerToModel)
                .ToList();
        }

        public async Task<IList<Role>> GetRoles()
        {
            return await _roles;
        }
        
        /// <summary>
        /// Feeds the _roles cache, which GetUsersInternal reads to fill each user's RoleName.
        /// </summary>
        private async Task<IList<Role>> GetRolesInternal()
        {
            var roles = await Client.All<EpStatus.Role>();

            return roles.Select(role => new Role
            {
                Id = role.RoleID.ToStringId(),
                Name = role.Name,
                Description = role.Description
            })
                .ToList();
        }

        private Customer MapCustomerToModel(EpStatus.Customer customer)
        {
            return new Customer
            {
                Id = customer.CustomerID.ToStringId(),
                Name = customer.Name,
                Enabled = customer.Enabled,
                Description = customer.Description,
                Address1 = customer.Address1,
                Address2 = customer.Address2,
                City = customer.City,
                State = customer.State,
                Country = customer.Country,
                PostalCode = customer.PostalCode,
                Phone1 = customer.Phone1,
                Phone2 = customer.Phone2,
                Fax = customer.Fax,
                HourlyRate = customer.HourlyRate,
                LastModificationDate = customer.LastModificationDate
            };
        }

        /// <summary>
        /// Returns NotSupportedList's empty list instead of calling the API.
        /// </summary>
        public async Task<IList<News>> GetNews(int? lastId)
        {
            return await Task.Run(() => NotSupportedList<News>.GetEmpty());
        }

        public async Task<IList<User>> GetUsers()
        {
            return await _users;
        }

        /// <summary>
        /// Awaits the roles cache, so loading users also triggers the roles fetch if it has not run
        /// yet.
        /// </summary>
        protected async Task<IList<User>> GetUsersInternal()
        {
            var users = await Client.All<EpStatus.User>();

            var roles = await GetRoles();

            // RoleName is found by comparing string ids and is null when the user's role is not
            // among the cached roles.
            var models = users.Select(user => new User
            {
                Id = user.UserID.ToStringId(),
                Name = user.Name,
                Login = user.Login,
                EMail = user.EMail,
                IsAvatarEmpty = user.IsAvatarEmpty,
                CustomerId = user.CustomerID,
                RoleId = user.RoleID,
                RoleName = roles.FirstOrDefault(x => x.Id == user.RoleID.ToStringId())?.Name
            })
                .ToList();

            // Users flagged as having no avatar get a null Avatar and no request; a null flag
            // counts as not empty, so those users still get an avatar request.
            foreach (var user in models)
            {
                if (user.IsAvatarEmpty ?? false)
                {
                    user.Avatar = null;
                    continue;
                }

                // Get avatars in background
                Task.Run(async () => user.Avatar = GetUserAvatarById(user.Id.ToId())).ConfigureAwait(false);
            }

            return models;
        }

        /// <summary>
        /// Any failure is logged and turned into a null result, so one user's missing or broken
        /// avatar does not fail the users load.
        /// </summary>
        protected async Task<byte[]> GetUserAvatarById(int userId)
        {
            _logger.Debug("Loading avatar for {0}...", userId);

            try
            {
                Stream stream = (await Client.Get<EpStatus.AvatarImage>(userId)).Stream;

                return await StreamToArray(stream);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "An error while get avatar");
            }

            return null;
        }

        /// <summary>
        /// A task id wins over a project id when both are set; an attachment with neither is
        /// rejected.
        /// </summary>
        public async Task Delete(Attachment attachment)
        {
            if (attachment.TaskId.HasValue)
            {
                await Client.Delete<EpStatus.TaskAttachment>(attachment.Id);
            }
            else if (attachment.ProjectId.HasValue)
            {
                await Client.Delete<EpStatus.ProjectAttachment>(attachment.Id);
            }
            else
            {
                throw new NotSupportedException("The EP API support only project and task attachments");
            }
        }

        /// <summary>
        /// Starts every insert at once; the returned task completes after all of them and faults if
        /// any one failed.
        /// </summary>
        public async Task InsertAll(Attachment[] attachment)
        {
            await Task.WhenAll(attachment.Select(Insert));
        }

        /// <summary>
        /// The memory stream stays open across every awaited post and the later message update, and
        /// is disposed only after all of them finish.
        /// </summary>
        public async Task Insert(Attachment attachment)
        {
            using (var memmoryStream = new MemoryStream(attachment.FileContents))
            {
                // Stamps the attachment with the signed-in user from the UI's account info before
                // uploading.
                User user = Ui.AccountInfo.CurrentUser;

                attachment.UserId = user.Id.ToId();
                attachment.UserName = user.Name;
                // Keeps its initial value unless a post below returns a result, which skips the
                // description step; with neither task nor project id set, nothing is uploaded.
                var postedId = "";
                if (attachment.TaskId.HasValue)
                {
                    var taskUploadRequest = new EpStatus.TaskAttachmentUpload
                    {
                        TaskID = attachment.TaskId.Value.ToId(),
                        Stream = memmoryStream,
                        FileName = attachment.FileName,
                        ContentType = attachment.FileName.GetContentType()
                    };

                    var task = await Client.Post(taskUploadRequest);
                    if (task != null)
                    {
                        postedId = task.Id;
                    }
                }
                else if (attachment.ProjectId.HasValue)
                {
                    var projectUploadRequest = new EpStatus.ProjectAttachmentUpload
                    {
                        ProjectID = attachment.ProjectId.Value.ToId(),
                        Stream = memmoryStream,
                        FileName = attachment.FileName,
                        ContentType = attachment.FileName.GetContentType()
                    };  

                    var project = await Client.Post(projectUploadRequest);
                    if (project != null)
                    {
                        postedId = project.Id;
                    }
                }

                // The API upload carries no description, so it is written afterwards as the text
                // of the message linked to the new attachment: read the attachment to get its
                // MessageID, load that message, set its text and put it back.
                if (!string.IsNullOrEmpty(attachment.Description) && postedId.IsNotEmptyId())
                {
                    int messageId;

                    if (attachment.TaskId.HasValue)
                    {
                        var taskAttachmentGetRequest = await Client.Get<EpStatus.TaskAttachment>(postedId);

                        messageId = taskAttachmentGetRequest.MessageID;
                    }
                    else
                    {
                        var projectAttachmentGetRequest = await Client.Get<EpStatus.ProjectAttachment>(postedId);

                        messageId = projectAttachmentGetRequest.MessageID;
                    }

                    // Attachments without a linked message are left without a description.
                    if (!messageId.IsEmptyId())
                    {
                        EpStatus.Message messageGetRequest = await Client.Get<EpStatus.Message>(messageId);

                        messageGetRequest.MessageText = attachment.Description;

                        await Client.Put(messageGetRequest.MessageID, messageGetRequest);
                    }
                }
            }
        }

        /// <summary>
        /// Not async, so the exception is thrown at call time rather than returned as a faulted
        /// task.
        /// </summary>
        public Task Update(Attachment attachment)
        {
            throw new NotSupportedException("The EP API doesn't support the update of attachments");
        }

        /// <summary>
        /// Chooses the task or project attachment endpoint like Delete does, checking task first;
        /// other attachments are rejected.
        /// </summary>
        public async Task<Stream> GetAsStream(Attachment attachment)
        {
            if (attachment.TaskId.HasValue)
            {
                return (await Client.Get<EpStatus.TaskAttachmentStream>(attachment.Id)).Stream;
            }

            if (attachment.ProjectId.HasValue)
            {
                return (await  Client.Get<EpStatus.ProjectAttachmentStream>(attachment.Id)).Stream;
            }

            throw new NotSupportedException("The EP API supported only project and task attachments");
        }
    }
}
