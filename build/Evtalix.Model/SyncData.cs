/*
 * Gives synchronisation code the account it works for, together with fetch operations for tasks,
 * task ids, users, calendar events, customers, news, messages and queries, each stored as an
 * asynchronous delegate. The object only stores these delegates and raises NotifyOfPropertyChange
 * when one is replaced by a different value. Invoking them and combining their results is left to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    public class SyncData : NotifyObjectBase
    {
        AccountInfo _accountInfo;
        /// <summary>
        /// The DateTime? argument may be null. The result pairs the fetched tasks with a second
        /// nullable DateTime whose meaning is set by the assigned delegate.
        /// </summary>
        Func<DateTime?, Task<Tuple<IList<Activity>, DateTime?>>> _getTasksModifiedFromSkipTop;
        /// <summary>
        /// This Func takes a single argument, so the timestamp and the Query travel together as one
        /// Tuple. Item1 is the nullable date and Item2 the query, built for example with
        /// Tuple.Create(date, query).
        /// </summary>
        Func<Tuple<DateTime?, Query>, Task<Tuple<IList<Activity>, DateTime?>>> _getQueryTasksModifiedFromSkipTop;
        /// <summary>
        /// Both id lookups return TaskNames lists rather than Activity objects. GetTask is the
        /// member here that turns a string key into a single Activity.
        /// </summary>
        Func<Task<IList<TaskNames>>> _getExistedTaskIds;
        Func<string, Task<Activity>> _getTask;
        Func<Task<IList<User>>> _getUsers;
        Func<Task<IList<Event>>> _getCalendar;
        Func<Task<IList<Customer>>> _getCustomers;
        Func<string, Task<IList<Activity>>> _getTasksInProject;
        Func<string, Task<IList<News>>> _getNews;
        /// <summary>
        /// Unlike the task fetchers, this takes a non-nullable DateTime, so a start date must
        /// always be supplied.
        /// </summary>
        Func<DateTime, Task<IList<Message>>> _getMessagesFromDate;
        Func<Task<IList<Query>>> _getQueries;
        Func<Task<IList<TaskNames>>> _getWatchedTaskIds;
        Func<string, Task<IList<Activity>>> _getTasksInQuery;

        public AccountInfo AccountInfo
        {
            get => _accountInfo;
            set
            {
                // AccountInfo compares with Equals, so if that type overrides it, a distinct but
                // equal instance leaves the old reference in place and raises nothing.
                if (Equals(_accountInfo, value)) return;
                _accountInfo = value;
                NotifyOfPropertyChange(nameof(AccountInfo));
            }
        }

        public Func<DateTime?, Task<Tuple<IList<Activity>, DateTime?>>> GetTasksModifiedFromSkipTop
        {
            get => _getTasksModifiedFromSkipTop;
            set
            {
                // Delegate equality goes by target and method. A new lambda that closes over a
                // different object counts as different and notifies, even if it does the same
                // work.
                if (Equals(GetTasksModifiedFromSkipTop, value)) return;
                _getTasksModifiedFromSkipTop = value;
                NotifyOfPropertyChange(nameof(GetTasksModifiedFromSkipTop));
            }
        }

        public Func<Tuple<DateTime?, Query>, Task<Tuple<IList<Activity>, DateTime?>>> GetQueryTasksModifiedFromSkipTop
        {
            get => _getQueryTasksModifiedFromSkipTop;
            set
            {
                if (Equals(GetQueryTasksModifiedFromSkipTop, value)) return;
                _getQueryTasksModifiedFromSkipTop = value;
                NotifyOfPropertyChange(nameof(GetQueryTasksModifiedFromSkipTop));
            }
        }

        public Func<Task<IList<TaskNames>>> GetExistedTaskIds
        {
            get => _getExistedTaskIds;
            set
            {
                if (Equals(GetExistedTaskIds, value)) return;
                _getExistedTaskIds = value;
                NotifyOfPropertyChange(nameof(GetExistedTaskIds));
            }
        }

        public Func<string, Task<Activity>> GetTask
        {
            get => _getTask;
            set
            {
                if (Equals(GetTask, value)) return;
                _getTask = value;
                NotifyOfPropertyChange(nameof(GetTask));
            }
        }

        public Func<Task<IList<User>>> GetUsers
        {
            get => _getUsers;
            set
            {
                if (Equals(GetUsers, value)) return;
                _getUsers = value;
                NotifyOfPropertyChange(nameof(GetUsers));
            }
        }

        public Func<Task<IList<Event>>> GetCalendar
        {
            get => _getCalendar;
            set
            {
                if (Equals(GetCalendar, value)) return;
                _getCalendar = value;
                NotifyOfPropertyChange(nameof(GetCalendar));
            }
        }

        public Func<Task<IList<Customer>>> GetCustomers
        {
            get => _getCustomers;
            set
            {
                if (Equals(GetCustomers, value)) return;
                _getCustomers = value;
                NotifyOfPropertyChange(nameof(GetCustomers));
            }
        }

        public Func<string, Task<IList<Activity>>> GetTasksInProject
        {
            get => _getTasksInProject;
            set
            {
                if (Equals(GetTasksInProject, value)) return;
                _getTasksInProject = value;
                NotifyOfPropertyChange(nameof(GetTasksInProject));
            }
        }

        public Func<string, Task<IList<News>>> GetNews
        {
            get => _getNews;
            set
            {
                if (Equals(GetNews, value)) return;
                _getNews = value;
                NotifyOfPropertyChange(nameof(GetNews));
            }
        }

        public Func<DateTime, Task<IList<Message>>> GetMessagesFromDate
        {
            get => _getMessagesFromDate;
            set
            {
                if (Equals(GetMessagesFromDate, value)) return;
                _getMessagesFromDate = value;
                NotifyOfPropertyChange(nameof(GetMessagesFromDate));
            }
        }

        public Func<Task<IList<Query>>> GetQueries
        {
            get => _getQueries;
            set
            {
                if (Equals(GetQueries, value)) return;
                _getQueries = value;
                NotifyOfPropertyChange(nameof(GetQueries));
            }
        }

        public Func<Task<IList<TaskNames>>> GetWatchedTaskIds
        {
            get => _getWatchedTaskIds;
            set
            {
                if (Equals(GetWatchedTaskIds, value)) return;
                _getWatchedTaskIds = value;
                NotifyOfPropertyChange(nameof(GetWatchedTaskIds));
            }
        }

        public Func<string, Task<IList<Activity>>> GetTasksInQuery
        {
            get => _getTasksInQuery;
            set
            {
                if (Equals(GetTasksInQuery, value)) return;
                _getTasksInQuery = value;
                NotifyOfPropertyChange(nameof(GetTasksInQuery));
            }
        }
    }
}
