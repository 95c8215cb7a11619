/*
 * Declares account-level lookups as observables: account info, logo and status-icon streams, the
 * current user id, and lists of statuses, portfolios, priorities and types. It also exposes a
 * synchronous default priority. AllowNull lets these methods return null under NullGuard.
 */
using Evtalix.Model;
using NullGuard;
using System;
using System.IO;

namespace Evtalix.Services
{
    public interface IAccountService
    {
        [AllowNull]
        IObservable<AccountInfo> GetAccountInfo();

        [AllowNull]
        IObservable<Stream> GetCompanyLogo();

        [AllowNull]
        IObservable<int> GetCurrentUserId();

        [AllowNull]
        IObservable<ProjectStatus> GetProjectStatuses();

        [AllowNull]
        IObservable<Stream> GetProjectStatusIcon(int projectStatusId);

        [AllowNull]
        IObservable<Portfolio> GetPortfolios();

        [AllowNull]
        IObservable<Model.TaskStatus> GetTaskStatuses();

        [AllowNull]
        IObservable<Priority> GetTaskPriorities();

        [AllowNull]
        IObservable<TaskType> GetTaskTypes();

		Priority DefaultPriority { get; }
    }
}
