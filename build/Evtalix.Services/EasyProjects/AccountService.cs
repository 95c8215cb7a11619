/*
 * Wraps a project-management client so the rest of the application can read account-level
 * reference data as Evtalix model objects. Each method builds a client request, either a
 * single-entity GetAsync or a Query turned into an observable by Async, and projects each returned
 * entity into a model type with Select. The methods share only the injected client and a class
 * logger, and none keeps results, so repeated calls repeat the request. DefaultPriority is the one
 * member that blocks, reusing GetTaskPriorities to pick a priority synchronously.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Evtalix.Model;
using EvbeVel.Client;
using EasyProjects.ClientModel.Entities;
using NLog;
using AccountInfo = Evtalix.Model.AccountInfo;
using EntityCompanyLogo = EasyProjects.ClientModel.Entities.CompanyLogo;
using EntityAccountInfo = global::EasyProjects.ClientModel.Entities.AccountInfo;
using EntityCurrentUser = EasyProjects.ClientModel.Entities.CurrentUser;
using EntityProjectStatus = EasyProjects.ClientModel.Entities.ProjectStatus;
using EntityPortfolio = EasyProjects.ClientModel.Entities.Portfolio;
using EntityProjectStatusImage = EasyProjects.ClientModel.Entities.ProjectStatusImage;
using EntityTaskStatus = EasyProjects.ClientModel.Entities.TaskStatus;
using EntityTaskType = EasyProjects.ClientModel.Entities.TaskType;
using EntityPriority = EasyProjects.ClientModel.Entities.Priority;
using Portfolio = Evtalix.Model.Portfolio;
using ProjectStatus = Evtalix.Model.ProjectStatus;
using Priority = Evtalix.Model.Priority;
using TaskStatus = Evtalix.Model.TaskStatus;
using TaskType = Evtalix.Model.TaskType;

namespace Evtalix.Services.EasyProjects
{
    /// <summary>
    /// Maps entities from the project-management client into Evtalix model objects. Every member
    /// returns a cold observable from the client, so nothing is requested until a subscriber
    /// attaches, and each subscription issues its own request.
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly IEasyProjectsClient _client;
        /// <summary>
        /// Static, so one logger serves all instances; in this class only GetAccountInfo writes to
        /// it.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public AccountService(IEasyProjectsClient client)
        {
            // Rejecting null here means every later method can use the client without its own null
            // check.
            if (client == null) throw new ArgumentNullException("client");

            _client = client;
        }

        public Priority DefaultPriority
        {
            get
            {
                // Blocks the calling thread on the priorities query until a priority with
                // InternalPriorityId 0 arrives or the sequence ends, returning null when none
                // matches. Because GetTaskPriorities orders by PriorityOrder, the lowest-ordered
                // match wins if several share that internal id.
                return GetTaskPriorities().FirstOrDefault(p => p.InternalPriorityId == 0);
            }
        }

        public IObservable<AccountInfo> GetAccountInfo()
        {
            Logger.Debug("Loading account info");
            // Copies only the six fields the model needs; anything else on the client entity is
            // dropped.
            return _client.GetAsync<EntityAccountInfo>()
                    .Select(accountInfo =>
                        new AccountInfo
                        {
                            ApplicationRoot = accountInfo.ApplicationRoot,
                            BuildVersion = accountInfo.BuildVersion,
                            Company = accountInfo.Company,
                            IsEnterpriseLicense = accountInfo.IsEnterpriseLicense,
                            IsLicenseExpired = accountInfo.IsLicenseExpired,
                            MaxUsersCount = accountInfo.MaxUsersCount,
                        });
        }

        public IObservable<Stream> GetCompanyLogo()
        {
            // Hands out the logo entity's Stream as is, so the subscriber gets the same stream
            // object the client produced.
            return _client.GetAsync<EntityCompanyLogo>()
                          .Select(logo => logo.Stream);
        }

        public IObservable<int> GetCurrentUserId()
        {
            // Emits just the numeric id from the CurrentUser entity rather than a model object.
            return _client.GetAsync<EntityCurrentUser>().Select(u => u.UserID);
        }

        public IObservable<ProjectStatus> GetProjectStatuses()
        {
            // No ordering is requested, so statuses arrive in whatever order the client returns
            // them, unlike portfolios and priorities.
            return _client.Query<EntityProjectStatus>().Async().Select(s =>
                new ProjectStatus
                    {
                        Name = s.Name,
                        ProjectStatusId = s.ProjectStatusID,
                        InternalProjectStatusId = s.InternalProjectStatusID,
                        IsIconEmpty = s.IsIconEmpty,
                        LastModificationDate = s.LastModificationDate,
                        TreatAsCompleted = s.TreatAsCompleted
                    });
        }

        public IObservable<Stream> GetProjectStatusIcon(int projectStatusId)
        {
            // The status id is the key of the image request, so each icon costs a separate
            // request.
            return _client.GetAsync<EntityProjectStatusImage>(projectStatusId)
                          .Select(image => image.Stream);
        }

        public IObservable<Portfolio> GetPortfolios()
        {
            // OrderBy is applied to the query before Async, so sorting by name is part of the
            // client query rather than done on the observable.
            return
                _client.Query<EntityPortfolio>().OrderBy(o => o.Name).Async().Select(
                    s =>
                    new Portfolio
                        {
                            PortfolioId = s.PortfolioID,
                            Description = s.Description,
                            Managers = s.Managers,
                            Members = s.Members,
                            Name = s.Name
                        });
        }

        public IObservable<Evtalix.Model.TaskStatus> GetTaskStatuses()
        {
            // TaskTypeId is carried over so each status can be matched to a task type from
            // GetTaskTypes.
            return _client.Query<EntityTaskStatus>()
                        .Async().Select(it =>
                            new TaskStatus()
                                {
                                    TaskStatusId = it.TaskStatusID,
                                    Name = it.Name,
                                    TreatAsCompleted = it.TreatAsCompleted,
                                    TreatAsHold = it.TreatAsHold,
                                    RequiresApproval = it.RequiresApproval,
                                    InternalTaskStatusId = it.InternalTaskStatusID,
                                    LastModificationDate = it.LastModificationDate,
                                    IsIconEmpty = it.IsIconEmpty,
                                    TaskTypeId = it.TaskTypeID
                                });
        }

        public IObservable<Priority> GetTaskPriorities()
        {
            // Sorted by PriorityOrder in the query; DefaultPriority relies on this order when it
            // takes the first match.
            return _client.Query<EntityPriority>()
                          .OrderBy(priority => priority.PriorityOrder).Async().Select(it =>
                                                                     new Priority()
                                                                     {
                                                                         PriorityId = it.PriorityID, 
                                                                         Name = it.Name, 
                                                                         PriorityOrder = it.PriorityOrder, 
                                                                         InternalPriorityId = it.InternalPriorityID
                                                                     });
        }

        public IObservable<TaskType> GetTaskTypes()
        {
            // Maps only the id and name of each task type.
            return _client.Query<EntityTaskType>()
                          .Async().Select(it =>
                                new Evtalix.Model.TaskType
                                {
                                    TaskTypeId = it.TaskTypeID,
                                    Name = it.Name,
                                });
        }

    }
}
