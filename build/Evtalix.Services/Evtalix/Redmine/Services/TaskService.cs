/*
 * Converts between the add-in's task model (Activity, TimeEntry, Message, CustomField, User) and
 * Redmine.Net.Api client types, and does every read and write through a RedmineManager that each
 * method gets by awaiting the shared lazy _client. Most write paths call CheckLicenseBeforeUpdate
 * first, map the Activity to an Issue, upload attachments, call the manager, then publish a
 * TaskNotifyEventBase on a background thread. Read paths build NameValueCollection filters, pick
 * updated_on or last_updated_on by _connection.IsEasyRedmine, drop issues whose project is not in
 * the projects cache, and map them with cached statuses, custom fields and user groups. Custom
 * field definitions come from the plugin's shared API, else from the once-loaded _customFields
 * list, else from a sample issue's fields.
 */
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Redmine.ClientModel;
using Evtalix.Redmine.SharedApi;
using Evtalix.Services;
using Evtalix.Services.Events;
using Evtalix.Services.Exceptions;
using Evtalix.Services.Redmine;
using Caliburn.Micro;
using NLog;
using Redmine.Net.Api;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static Evtalix.Framework.ObjectExtensions;
using ClientTypes = Redmine.Net.Api.Types;
using Nito.AsyncEx;
using Task = System.Threading.Tasks.Task;
using User = Evtalix.Model.User;

namespace Evtalix.Redmine.Services
{
	public class TaskService
	{
		private static readonly ILogger _logger = NLog.LogManager.GetLogger("TaskService");

		/// <summary>
		/// Awaited at the start of each server call. The manager's own calls are synchronous, so
		/// the await only waits for the manager to be created the first time.
		/// </summary>
		private readonly AsyncLazy<RedmineManager> _client;
		private readonly RedmineConnection _connection;
		private readonly IEventAggregator _eventAggregator;
		private readonly ISettingsProvider<ServiceSettings> _settings;
		private readonly ILicenseService _licenseService;
		/// <summary>
		/// Loaded at most once, on the first await in GeCustomFields. A null result (the main API
		/// refused the request) stays cached for the life of this service, so later calls go
		/// straight to the sample-issue fallback.
		/// </summary>
		private readonly AsyncLazy<IList<ClientTypes.CustomField>> _customFields;

		public TaskService(AsyncLazy<RedmineManager> client, RedmineConnection connection, IEventAggregator eventAggregator, ISettingsProvider<ServiceSettings> settingsProvider, ILicenseService licenseService)
		{
			_client = client;
			_connection = connection;
			_eventAggregator = eventAggregator;
			_settings = settingsProvider;
			_licenseService = licenseService;
			// The lambda defers GetCustomFieldValuesInternal until something first awaits
			// _customFields, so building the service makes no request.
			_customFields = new AsyncLazy<IList<ClientTypes.CustomField>>(() => GetCustomFieldValuesInternal());
		}

		#region Message

		/// <summary>
		/// Fetches the issue with its journals, sets the note and its privacy flag on that same
		/// object, and sends the whole issue back with UpdateObject. The returned Message carries
		/// only the text and task id. It has no server id or post date.
		/// </summary>
		public async Task<Message> AddMessage(string activityId, string text, bool isPrivate)
		{
			CheckLicenseBeforeUpdate();

			var parameters = new NameValueCollection
			{
				{ "include", "journals" }
			};

			var rmgr = await this._client;

			var issue = rmgr.GetObject<ClientTypes.Issue>(activityId, parameters);

			issue.Notes = text;
			issue.PrivateNotes = isPrivate;

			rmgr.UpdateObject(activityId, issue);

			return new Message
			{
				MessageText = text,
				TaskId = activityId.ToId()
			};
		}

		/// <summary>
		/// The method is not async, so the NotSupportedException is thrown at call time instead of
		/// arriving in a faulted Task.
		/// </summary>
		public Task DeleteMessage(Message message)
		{
			throw new NotSupportedException(@"The Redmine API doesn't support the removal of messages");
		}

		#endregion Message

		#region Time Log

		public async Task DeleteTimeLog(TimeEntry timeEntry)
		{
			CheckLicenseBeforeUpdate();
			
			var rmgr = await this._client;
			rmgr.DeleteObject<ClientTypes.TimeEntry>(timeEntry.Id.ToString(), new NameValueCollection());
		}

		/// <summary>
		/// Returns the server's time entry activities, mapped to TimeActivity with string ids.
		/// AddTimeLog uses them to choose a default when none is given.
		/// </summary>
		internal async Task<IEnumerable<TimeActivity>> GetTimeActivities()
		{
			var rmgr = await this._client;
			var tea = rmgr.GetTotalObjectList<ClientTypes.TimeEntryActivity>(new NameValueCollection());
			return tea.Select(Mapping).ToList();
		}

		public TimeActivity Mapping(ClientTypes.TimeEntryActivity timeEntryActivity)
		{
			return new TimeActivity
			{
				Id = timeEntryActivity.Id.ToStringId(),
				Name = timeEntryActivity.Name,
				IsDefault = timeEntryActivity.IsDefault
			};
		}

		/// <summary>
		/// Fills in a missing activity by taking the one flagged IsDefault, else the first in the
		/// list. If the server returns no activities at all, First throws
		/// InvalidOperationException. The chosen id and name are written back into t, so the caller
		/// sees them after the call. The created entry's server id is not copied back.
		/// </summary>
		public async Task AddTimeLog(TimeEntry t)
		{
			CheckLicenseBeforeUpdate();

			if (t.TimeActivityId.IsEmptyId())
			{
				var activities = await GetTimeActivities();
				var activity = activities.FirstOrDefault(x => x.IsDefault) ?? activities.First();

				t.TimeActivityId = activity.Id.ToId();
				t.TimeActivityName = activity.Name;
			}

			var rmgr = await this._client;
			rmgr.CreateObject(new ClientTypes.TimeEntry
			{
				SpentOn = t.EntryDate,
				Comments = t.Description,
				Hours = t.Duration,
				Activity = new ClientTypes.IdentifiableName
				{
					Id = t.TimeActivityId.ToId(),
					Name = t.TimeActivityName
				},
				Issue = new ClientTypes.IdentifiableName
				{
					Id = t.TaskId.ToId()
				},
				User = new ClientTypes.IdentifiableName
				{
					Id = t.UserId.ToId(),
					Name = t.UserName
				}
			});
		}
		#endregion Time Log

		#region Task

		/// <summary>
		/// The Deleted event is published only after DeleteObject returns. Any RedmineException,
		/// whatever its cause, is reported as a NotFound event and rethrown as
		/// EntityNotFoundException, with the original exception as the inner exception.
		/// </summary>
		public async Task DeleteActivity(Activity activity)
		{
			CheckLicenseBeforeUpdate();

			try
			{
				var rmgr = await this._client;
				rmgr.DeleteObject<ClientTypes.Issue>(activity.Id.ToString(), new NameValueCollection());
				_eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.Deleted));
			}
			catch (RedmineException re)
			{
				_eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.NotFound));
				throw new EntityNotFoundException(re.Message, re);
			}
		}

		/// <summary>
		/// Order matters here. Attachments are uploaded before the issue exists so their tokens go
		/// out with the create call. The server id is then written into activity.Id, the callback
		/// runs, and only then is Added published. If afterInserted throws, the issue stays created
		/// and no Added event is sent.
		/// </summary>
		public async Task<int> Insert(Activity activity, Attachment[] attachments, User[] watchers, Func<int, Task> afterInserted = null)
		{
			CheckLicenseBeforeUpdate();

			var issue = Mapping(activity);

			await AddAttachsToIssue(activity, attachments, issue);

			if(watchers != null)
			{
				// Watchers are appended to any list Mapping may already have set. A null watchers
				// array leaves the issue's watchers untouched.
				issue.Watchers = issue.Watchers ?? new List<ClientTypes.Watcher>();
				foreach (User watcher in watchers)
				{
					issue.Watchers.Add(new ClientTypes.Watcher { Id = watcher.Id.ToId(), Name = watcher.Name });
				}
			}

			var rmgr = await this._client;
			var result = rmgr.CreateObject(issue);

			// The id is written back before the callback and the event, because both read it from
			// activity.Id.
			activity.Id = result.Id.ToStringId();

			if (afterInserted != null)
			{
				await afterInserted(activity.Id.ToId());
			}

			_eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.Added));

			return result.Id;
		}

		/// <summary>
		/// Convenience overload: no journal note, a non-private note flag, and an empty attachment
		/// array, so no upload is made.
		/// </summary>
		public Task UpdateActivity(Activity activity)
		{
			return UpdateActivity(activity, null, false, new Attachment[0]);
		}

		/// <summary>
		/// Sends the full mapped issue, not only the changed fields. The note and its privacy flag
		/// ride on the same update, after any attachments are uploaded. Changed is published only
		/// after UpdateObject returns.
		/// </summary>
		public async Task UpdateActivity(Activity activity, string newNote, bool IsPrivateNote, params Attachment[] attachments)
		{
			CheckLicenseBeforeUpdate();

			var issue = Mapping(activity);

			issue.PrivateNotes = IsPrivateNote;
			issue.Notes = newNote;

			await AddAttachsToIssue(activity, attachments, issue);

			var rmgr = await this._client;
			rmgr.UpdateObject(activity.Id, issue);

			_eventAggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(activity.Id.ToId(), EntityEventType.Changed));
		}

		/// <summary>
		/// A null array is a no-op. Each attachment is first tagged with activity.Id, then all are
		/// uploaded at once. The returned descriptors are turned into Upload entries and appended
		/// to issue.Uploads, which is created if it is null. An empty array yields an empty list.
		/// </summary>
		private async Task AddAttachsToIssue(Activity activity, Attachment[] attachments, ClientTypes.Issue issue)
		{
			if (attachments == null)
			{
				return;
			}

			foreach (var attach in attachments)
			{
				attach.TaskId = activity.Id;
			}

			// Task.WhenAll keeps the input order in its result. If any upload faults, the await
			// throws and no upload is added to the issue.
			var uploads = (
					await Task.WhenAll(attachments.Select(_connection.Attachments.Upload))
				)
				.Select(x => new ClientTypes.Upload
				{
					ContentType = x.ContentType,
					Description = x.Description,
					FileName = x.FileName,
					Token = x.Token
				})
				.ToList();

			if (issue.Uploads == null)
			{
				issue.Uploads = uploads;
			}
			else
			{
				uploads.ForEach(u =>
				{
					issue.Uploads.Add(u);
				});
			}
		}

		/// <summary>
		/// A null or empty member list returns before the license check, so such a call succeeds
		/// even in read-only mode. Watchers are then added one request at a time. A failure partway
		/// leaves the earlier ones in place.
		/// </summary>
		public async Task AddWatchers(string taskId, params User[] members)
		{
			if (members == null || members.Length == 0)
			{
				return;
			}

			CheckLicenseBeforeUpdate();

			var watcherIdList = members.Select(x => x.Id).ToList();

			var rmgr = await this._client;

			foreach (string watcher in watcherIdList)
			{
				rmgr.AddWatcher(taskId.ToId(), watcher.ToId());
			}
		}

		/// <summary>
		/// An empty project id gives an empty list without a request, and so does a null membership
		/// result, which is logged. Each membership with a user is matched by id to the account's
		/// user list, falling back to a minimal User with the empty avatar. Each membership with
		/// only a group becomes an IsGroup user. Memberships with neither are dropped.
		/// </summary>
		public async Task<IList<User>> GetProjectMembers(int projectId)
		{
			if (projectId.IsEmptyId())
			{
				return new List<User>();
			}

			var rmgr = await this._client;

			var result = rmgr.GetTotalObjectList<ClientTypes.ProjectMembership>(
				new NameValueCollection
				{
					{ "project_id", projectId.ToStringId() }
				});

			if (result == null)
			{
				_logger.Warn($"GetTotalObjectList<ClientTypes.ProjectMembership>({projectId}) is null");
				return new List<User>();
			}

			var users = await _connection.Account.GetUsers();

			return result?
			.Where(x => x.User != null || x.Group != null)
			.Select(x =>
			{
				if (x.User != null)
				{
					// SingleOrDefault throws if two account users share the same id.
					var user = users.SingleOrDefault(u => u.Id.ToId() == x.User.Id);

					if (user == null)
					{
						user = new User
						{
							Name = x.User.Name,
							Id = x.User.Id.ToString(),
							IsGroup = false,
							Avatar = _connection.Account.GetEmptyAvatar()
						};
					}

					return user;
				}
				else
				{
					// The Where above guarantees Group is set here, so IsGroup is true for every
					// entry built in this branch.
					return new User
					{
						Name = x.Group?.Name,
						Id = x.Group?.Id.ToString(),
						IsGroup = x.Group != null,
						Avatar = _connection.Account.GetGroupAvatar()
					};
				}
			})
			.OrderBy(x => x.IsGroup)
			.ThenBy(x => x.Name)
			.ToList();
		}

		/// <summary>
		/// Removes the current user from the member list, then puts that user's entry from the
		/// account list at index 0. If the account list has no such user, SingleOrDefault returns
		/// null and index 0 holds null.
		/// </summary>
		public async Task<IList<User>> GetProjectMembersWithCurrentUser(string projectId)
		{
			var users = await _connection.Account.GetUsers();

			var assignees =
				(await GetProjectMembers(projectId.ToId()))
					.Where(x => x.Id != _connection.AccountInfo.CurrentUser.Id)
					.ToList();

			assignees.Insert(0, users.SingleOrDefault(x => x.Id == _connection.AccountInfo.CurrentUser.Id));

			return assignees;
		}

		public async Task DeleteWatchers(string taskId, User user)
		{
			var rmgr = await this._client;
			rmgr.RemoveWatcher(taskId.ToId(), user.Id.ToId());
		}

		/// <summary>
		/// Returns the full status list when the plugin disallows transition lookup, when any id is
		/// empty, or when the current user has no membership in the project. Otherwise it keeps the
		/// current status plus every status reachable from it under any of the user's roles.
		/// Example: current status 1, role A allows 1→2, role B allows 1→3 and 1→2, giving statuses
		/// 1, 2 and 3.
		/// </summary>
		public async Task<IList<Model.TaskStatus>> GetNewTaskStatuses(string projectId, string statusId, string trackerId)
		{
			var plugin = await _connection.Plugin;
			var statuses = await _connection.Account.GetTaskStatuses();

			if (await plugin.IsAllowGetStatusTransitions() == false || projectId.IsEmptyId() || statusId.IsEmptyId() || trackerId.IsEmptyId())
			{
				return statuses;
			}

			var rmgr = await this._client;
			var memberships = rmgr.GetTotalObjectList<ClientTypes.ProjectMembership>(new NameValueCollection { { "project_id", projectId } });

			var newStatuses = new List<int> { statusId.ToId() };

			// SingleOrDefault throws if the membership list holds the current user more than once.
			var rolemaberCurrentUser = memberships.SingleOrDefault(x => x.User?.Id == _connection.AccountInfo.CurrentUser.Id.ToId());
			if (rolemaberCurrentUser == null)
			{
				return statuses;
			}

			foreach (var role in rolemaberCurrentUser.Roles)
			{
				// One plugin request per role, made one after another. Transitions from the whole
				// tracker come back and are filtered locally by old status.
				var transitions = await plugin.All<TaskStatusTransition>(new NameValueCollection {
				{ "role_id", role.Id.ToStringId() },
				{ "tracker_id", trackerId }
				});

				foreach (var trans in transitions.Where(x => x.OldStatusId == statusId.ToId()))
				{
					if (newStatuses.Contains(trans.NewStatusId) == false)
					{
						newStatuses.Add(trans.NewStatusId);
					}
				}
			}

			newStatuses = newStatuses.Distinct().ToList();

			return statuses.Where(x => newStatuses.Contains(x.Id.ToId())).ToList();
		}

		/// <summary>
		/// The server filter uses spent_on as "&gt;&lt;from|to" when both bounds are set,
		/// "&gt;=from" or "&lt;=to" for one bound, and nothing when neither is set. All dates are
		/// formatted as yyyy-MM-dd. The same bounds are then applied again locally on the date
		/// part.
		/// </summary>
		public async Task<IList<TimeEntry>> GetTimeLogs(DateTime? from, DateTime? to, string taskId)
		{
			var parameters = new NameValueCollection();

			if (taskId.IsNotNullOrEmpty())
			{
				parameters.Add("issue_id", taskId);
			}

			if (from.HasValue && to.HasValue)
			{
				parameters.Add("spent_on", "><" + from.Value.ToString("yyyy-MM-dd") + "|" + to.Value.ToString("yyyy-MM-dd"));
			}
			else if (from.HasValue)
			{
				parameters.Add("spent_on", ">=" + from.Value.ToString("yyyy-MM-dd"));
			}
			else if (to.HasValue)
			{
				parameters.Add("spent_on", "<=" + to.Value.ToString("yyyy-MM-dd"));
			}

			var rmgr = await this._client;
			var timeLogList = rmgr.GetTotalObjectList<ClientTypes.TimeEntry>(parameters);

			if (from.HasValue)
			{
				// A lifted comparison with a null SpentOn is false, so entries without a date are
				// removed whenever either bound is given.
				timeLogList = timeLogList.Where(t => t.SpentOn?.Date >= from.Value.Date).ToList();
			}

			if (to.HasValue)
			{
				timeLogList = timeLogList.Where(t => t.SpentOn?.Date <= to.Value.Date).ToList();
			}

			// Entries without an issue get task id 0 converted with ToId. Entries without an
			// activity get activity id 0 and a null name.
			return timeLogList.Select(x => new TimeEntry
			{
				Id = x.Id.ToStringId(),
				TaskId = (x.Issue?.Id ?? 0).ToId(),
				Description = x.Comments,
				Duration = x.Hours,
				EntryDate = x.SpentOn.GetValueOrDefault(),
				UserId = x.User.Id.ToId(),
				UserName = x.User.Name,
				TimeActivityId = x.Activity?.Id ?? 0,
				TimeActivityName = x.Activity?.Name
			}).ToList();
		}

		/// <summary>
		/// Incremental sync. It returns the tasks changed after lastModified, along with the newest
		/// LastModificationDate among them to use as the next watermark. Without a query the
		/// request is capped at 100 issues. When IsEasyRedmine is set and a watermark is given, it
		/// reads a 14-day window instead and probes beyond it when the window is empty.
		/// </summary>
		public async Task<Tuple<IList<Activity>, DateTime?>> GetTasksModifiedFromSkipTop(DateTime? lastModified, Query query = null)
		{
			int takeTop = 100;
			int daystep = 14;

			var settings = _settings.Get("GetTasksModifiedFromSkipTop");

			var parameters = new NameValueCollection
			{
				{ "status_id", settings.IsDisplayCompletedTasks ? "*" : "open" },
				{ "sort", "updated_on" }
			};


			if (query != null)
			{
				parameters.Add("query_id", query.Id);

				if (query.ProjectId.IsNotEmptyId())
				{
					parameters.Add("project_id", query.ProjectId.ToStringId());
				}
			}

			// A date before 1900 is treated as no watermark, so DateTime.MinValue starts a sync
			// from scratch.
			if (lastModified.HasValue && lastModified.Value < new DateTime(1900, 1, 1))
			{
				lastModified = null;
			}

			if (!_connection.IsEasyRedmine)
			{
				if (query == null)
				{
					parameters.Add("limit", takeTop.ToString());
				}

				if (lastModified.HasValue)
				{
					parameters.Add("updated_on", GetDateGreatEqualFilterString(lastModified.Value, withTimePart: true));
				}
			}
			else
			{
				parameters.Add("set_filter", "1");

				if (!lastModified.HasValue)
				{
					if (query == null)
					{
						parameters.Add("limit", takeTop.ToString());
					}
				}
				else
				{
					DateTime to = lastModified.Value.AddDays(daystep);
					// For a watermark on day D, the window is D to D+14, both in yyyy-MM-dd form
					// with no time part, so the strict filter further down removes the
					// already-seen part of day D.
					parameters.Add("last_updated_on", GetDateFilterStringForRedmine(from: lastModified.Value, to: to));
				}
			}

			User user = await _connection.CurrentUserAsync;

			// Cached activity names serve as the parent-name lookup. Statuses, custom fields and
			// groups are loaded once here and shared by every Mapping call below.
			var p = await _connection.Cache.ActivityNames.All();
			var parents = p.ToLookup(x => x.Id.ToId(), x => x.Name);

			var statuses = await this._connection.Account.GetTaskStatuses();

			IList<CustomField> customFields = await _connection.Account.GetAllIssueCustomField();
			IList<UserGroup> userGroup = await _connection.Account.GetUserGroups();

			IList<Activity> result;

			if (_connection.IsEasyRedmine == false)
			{
				if (query == null)
				{
					var rmgr = await this._client;
					// GetObjectList reads a single page, in line with the limit parameter. The
					// query branch below uses GetTotalObjectList instead and sets no watcher
					// flags.
					result = rmgr.GetObjectList<ClientTypes.Issue>(parameters)
						.Select(x => Mapping(x, user, parents, statuses, customFields, userGroup))
						.ToList<Activity>();
					await SetIsCurrentUserWatcherForResult(parameters, result);

				}
				else
				{
					var rmgr = await this._client;
					result = rmgr.GetTotalObjectList<ClientTypes.Issue>(parameters)
						.Select(x => Mapping(x, user, parents, statuses, customFields, userGroup))
						.ToList<Activity>();
				}
			}
			else
			{
				try
				{
					if (lastModified.HasValue)
					{
						var rmgr = await this._client;
						result = rmgr.GetTotalObjectList<ClientTypes.Issue>(parameters)
							.Select(x => Mapping(x, user, parents, statuses, customFields, userGroup))
							.ToList<Activity>();

						// If the window holds nothing newer than the watermark and the day after
						// it (D+15) is not in the future, one issue updated from D+15 on is
						// fetched. Adding it moves the watermark past the empty window instead of
						// probing the same 14 days again.
						DateTime marginMainRange = lastModified.Value.AddDays(daystep + 1);
						if (result.Count(x => x.LastModificationDate > lastModified.Value) == 0 && marginMainRange <= DateTime.Today)
						{
							ClientTypes.Issue margin =
								rmgr.GetObjectList<ClientTypes.Issue>(
									new NameValueCollection
									{
									{ "status_id", settings.IsDisplayCompletedTasks ? "*" : "open" },
									{ "set_filter", "1" },
									{ "limit", "1" },
									{ "sort", "updated_on" },
									{ "last_updated_on", GetDateFilterStringForRedmine(from: marginMainRange) }
									}).FirstOrDefault();

							if (margin != null)
							{
								result.Add(Mapping(margin, user, parents, statuses, customFields, userGroup));
							}
						}

						await SetIsCurrentUserWatcherForResult(parameters, result);
					}
					else if (query == null)
					{
						var rmgr = await this._client;
						result = rmgr.GetObjectList<ClientTypes.Issue>(parameters)
							.Select(x => Mapping(x, user, parents, statuses, customFields, userGroup))
							.ToList<Activity>();

						await SetIsCurrentUserWatcherForResult(parameters, result);
					}
					else
					{
						var rmgr = await this._client;
						result = rmgr.GetTotalObjectList<ClientTypes.Issue>(parameters)
							.Select(x => Mapping(x, user, parents, statuses, customFields, userGroup))
							.ToList<Activity>();
					}
				}
				catch (RedmineException exec)
				{
					// On a RedmineException in this branch, the caller gets an empty list and
					// DateTime.MinValue converted to UTC as the date, instead of an exception.
					_logger.Error(exec);
					return new Tuple<IList<Activity>, DateTime?>(new List<Activity>(), DateTime.MinValue.ToUniversalTime());
				}
			}

			if (query != null) //if this NamedQuery
			{
				result.ForEach(x =>
				{

					x.QueryId = query.Id.ToId();
					x.QueryName = query.Name;
				});
			}

			//hack for redmine/easy redmine bugs: filtering task by updated_date greather_than and limited sorting
			if (lastModified.HasValue)
			{
				//order by updated_date and take AND updated_date > lastSyncDate
				result = result.Where(x => x.LastModificationDate > lastModified.Value).ToList();
			}

			// After the strict greater-than filter, an empty result returns the incoming watermark
			// unchanged, or the current local time on a first sync.
			if (result.Count == 0)
			{
				return new Tuple<IList<Activity>, DateTime?>(result, lastModified ?? DateTime.Now);
			}

			// The watermark is taken before completed tasks and uncached projects are filtered
			// out, so tasks dropped below still move it forward.
			var lastRealSynDate = result.Max(x => x.LastModificationDate);

			if (query != null) //if this NamedQuery
			{
				return new Tuple<IList<Activity>, DateTime?>(result, lastRealSynDate);
			}

			//delete tasks there dateSince > .. .dontImportTasksEndedDaysAgo
			if (settings.IsDontImportTasksEndedAgo)
			{
				// With N days set, a completed task last modified before today minus N is dropped.
				// Example: with N = 30, a completed task changed 40 days ago is removed, while
				// open tasks are kept at any age.
				var dFilter = DateTime.Today.AddDays(-settings.DontImportTasksEndedDaysAgo);
				result = result.Where(x =>
				{
					return x.TaskStatusCompleted ? x.LastModificationDate >= dFilter : true;
				}).ToList();
			}


			var tasks = (await ExcludeTasksThatNoInProjects(result)).ToList();

			// Equal counts mean every task's project was in the cache, so no refresh is needed.
			if (tasks.Count == result.Count)
			{
				return new Tuple<IList<Activity>, DateTime?>(tasks, lastRealSynDate);
			}

			//problem: List<Activity> doesn't contain tasks in projects which don't cached, we need to update cache.
			//We delete cache then return list without tasks which projects aren't cached
			await _connection.Cache.ProjectsNames.InvalidateCache();
			// After the projects cache is invalidated, the join is run once more. Tasks whose
			// project is still missing are dropped from the result.
			var tasks2 = await ExcludeTasksThatNoInProjects(result);
			result = tasks2.ToList();

			return new Tuple<IList<Activity>, DateTime?>(result, lastRealSynDate);
		}

		/// <summary>
		/// Copies the original filter and replaces the date and limit parts with watcher_id=me, so
		/// the query, project, status and sort parts still apply. Every result whose id is among
		/// the watched issues gets IsCurrentUserWatcher set to true. Entries not found are left as
		/// they are, not set to false.
		/// </summary>
		private async Task SetIsCurrentUserWatcherForResult(NameValueCollection parameters, IList<Activity> result)
		{
			var paramsWatched = new NameValueCollection(parameters);
			paramsWatched["watcher_id"] = "me";
			paramsWatched.Remove("updated_on");
			paramsWatched.Remove("last_updated_on");
			paramsWatched.Remove("limit");

			var rmgr = await this._client;
			var idListWatched = (rmgr.GetTotalObjectList<ClientTypes.Issue>(paramsWatched)).Select(x => x.Id.ToId());

			result.Join(idListWatched, x => x.Id.ToId(), x => x, (activity, id) => activity).ForEach(x => x.IsCurrentUserWatcher = true);
		}

		/// <summary>
		/// Sends a single request (limit 1, any status) for issues updated since lastModified,
		/// using the same date parameter choice as the sync. The task completes once the request
		/// returns, and any exception from the manager reaches the caller.
		/// </summary>
		internal async Task TryGetTasksModified(DateTime lastModified)
		{
			var parameters = new NameValueCollection
			{
				{ "status_id", "*" },
				{ "sort", "updated_on" },
				{ "limit", "1" }
			};

			if (_connection.IsEasyRedmine)
			{
				parameters.Add("last_updated_on", GetDateFilterStringForRedmine(from: lastModified));
			}
			else
			{
				parameters.Add("updated_on", GetDateGreatEqualFilterString(lastModified, withTimePart: true));
			}

			var rmgr = await this._client;
			var resultByDraftSotrOrder = rmgr.GetObjectList<ClientTypes.Issue>(parameters);
		}

		/// <summary>
		/// An inner join on project id against the projects cache keeps only tasks whose project is
		/// cached and copies ProjectStatusTreatAsCompleted onto each one. The Select is deferred,
		/// so the copy happens when the caller enumerates the result, and a cache entry that
		/// repeats an id yields the task twice.
		/// </summary>
		private async Task<IEnumerable<Activity>> ExcludeTasksThatNoInProjects(IEnumerable<Activity> tasks)
		{
			var projects = (await _connection.Cache.ProjectsNames.All()).ToList();
			var joind = tasks.Join(projects, t => t.ProjectId, p => p.Id, (t, p) => new { t, p });
			var result = joind.Select(x =>
			{
				x.t.ProjectStatusTreatAsCompleted = x.p.ProjectStatusTreatAsCompleted;
				return x.t;
			});
			return result;
		}

		/// <summary>
		/// Same inner join for raw issues, comparing issue.Project.Id with the cached id after
		/// ToId.
		/// </summary>
		private async Task<IEnumerable<ClientTypes.Issue>> ExcludeTasksThatNoInProjects(IEnumerable<ClientTypes.Issue> tasks)
		{
			var projects = (await _connection.Cache.ProjectsNames.All()).ToList();
			var joind = tasks.Join(projects, t => t.Project.Id, p => p.Id.ToId(), (t, p) => t);
			return joind;
		}


		/// <summary>
		/// Reads issues of any status in the cached project's own scope, with subprojects excluded
		/// by "!*". All pages are read because getTotal is true.
		/// </summary>
		public async Task<IList<Activity>> GetTasksInProject(string projectId)
		{
			var project = await _connection.Cache.ProjectsNames.GetById(projectId);
			var filters = new NameValueCollection
			{
				{ "project_id", project.Id },
				{ "status_id", "*" },
				{ "subproject_id", "!*" },
			};

			return (await GetTasksByFilter(filters, getTotal: true)).ToList().AsQueryable().ToList();
		}

		public Task<IList<Activity>> GetTasks()
		{
			return GetTasks(false);
		}

		/// <summary>
		/// Open tasks come first. Closed tasks are added only when completed tasks are shown, and
		/// only those updated since today minus the configured days if that limit is on. The date
		/// parameter depends on IsEasyRedmine. Union removes duplicates using the equality that
		/// Activity itself provides.
		/// </summary>
		public async Task<IList<Activity>> GetTasks(bool onlyWatched)
		{
			var settings = _settings.Get("GetTasks");

			var filtersOpenedTask = new NameValueCollection
			{
				{ "status_id", "open" }
			};
			if (onlyWatched)
			{
				filtersOpenedTask["watcher_id"] = "me";
			}

			IList<Activity> opened = await GetTasksByFilter(filtersOpenedTask);

			IList<Activity> closed = null;
			if (settings.IsDisplayCompletedTasks == true)
			{
				var filtersClosedTask = new NameValueCollection
				{
					{ "status_id", "closed" }
				};

				if (onlyWatched)
				{
					filtersClosedTask["watcher_id"] = "me";
				}

				if (settings.IsDontImportTasksEndedAgo)
				{
					var dFilter = DateTime.Today.AddDays(-settings.DontImportTasksEndedDaysAgo);
					if (_connection.IsEasyRedmine == false)
					{
						filtersClosedTask.Add("updated_on", GetDateGreatEqualFilterString(dFilter, withTimePart: false));
					}
					else
					{
						filtersClosedTask.Add("last_updated_on", GetDateFilterStringForRedmine(from: dFilter));
					}
				}

				closed = await GetTasksByFilter(filtersClosedTask);
			}

			var tasks = opened.AsQueryable();
			if (closed != null)
			{
				tasks = tasks.Union(closed);
			}
			return tasks.ToList();
		}

		/// <summary>
		/// Same open/closed rules as GetTasks, but it loads the lighter TaskNames records through
		/// the REST client instead of full issues.
		/// </summary>
		public async Task<IList<TaskNames>> GetTaskNames(bool onlyWatched = false)
		{
			var settings = _settings.Get("GetTaskNames");

			var filtersOpenedTask = new NameValueCollection
			{
				{ "status_id", "open" }
			};
			if (onlyWatched)
			{
				filtersOpenedTask["watcher_id"] = "me";
			}

			var opened = await GetTaskNamesByFilter(filtersOpenedTask);

			IList<TaskNames> closed = null;
			if (settings.IsDisplayCompletedTasks == true)
			{
				var filtersClosedTask = new NameValueCollection
				{
					{ "status_id", "closed" }
				};

				if (onlyWatched)
				{
					filtersClosedTask["watcher_id"] = "me";
				}

				if (settings.IsDontImportTasksEndedAgo)
				{
					var dFilter = DateTime.Today.AddDays(-settings.DontImportTasksEndedDaysAgo);
					if (_connection.IsEasyRedmine == false)
					{
						filtersClosedTask.Add("updated_on", GetDateGreatEqualFilterString(dFilter, withTimePart: false));
					}
					else
					{
						filtersClosedTask.Add("last_updated_on", GetDateFilterStringForRedmine(from: dFilter));
					}
				}

				closed = await GetTaskNamesByFilter(filtersClosedTask);
			}

			var tasks = opened.AsQueryable();
			if (closed != null)
			{
				tasks = tasks.Union(closed);
			}
			return tasks.ToList();
		}

		/// <summary>
		/// When the restriction is on, open watched tasks are limited to a recent period: one year
		/// by default, or one, three or six months. For closed tasks the completed-days limit takes
		/// precedence over that period. Example: 30 completed days with a six-month period filters
		/// closed tasks from 30 days ago and open tasks from six months ago.
		/// </summary>
		public async Task<IList<TaskNames>> GetWatchedTaskNames()
		{
			var settings = _settings.Get("GetWatchedTaskNames");

			var filtersOpenedTask = new NameValueCollection
			{
				{ "status_id", "open" },
				{"watcher_id", "me" }
			};

			DateTime? filterRestrict = null;
			if (settings.IsSyncRestrictPeriodEnabled)
			{
				filterRestrict = DateTime.Today.AddYears(-1);
				if (settings.SyncRestrictPeriod == Framework.Settings.SyncRestrictPeriod.OneMonth)
				{
					filterRestrict = DateTime.Today.AddMonths(-1);
				}
				else if (settings.SyncRestrictPeriod == Framework.Settings.SyncRestrictPeriod.SixMonths)
				{
					filterRestrict = DateTime.Today.AddMonths(-6);
				}
				else if (settings.SyncRestrictPeriod == Framework.Settings.SyncRestrictPeriod.ThreeMonths)
				{
					filterRestrict = DateTime.Today.AddMonths(-3);
				}

				if (_connection.IsEasyRedmine == false)
				{
					filtersOpenedTask.Add("updated_on", GetDateGreatEqualFilterString(filterRestrict.Value, withTimePart: false));
				}
				else
				{
					filtersOpenedTask.Add("last_updated_on", GetDateFilterStringForRedmine(from: filterRestrict.Value));
				}
			}

			var opened = await GetTaskNamesByFilter(filtersOpenedTask);

			IList<TaskNames> closed = null;
			if (settings.IsDisplayCompletedTasks == true)
			{
				var filtersClosedTask = new NameValueCollection
				{
					{ "status_id", "closed" },
					{ "watcher_id", "me" }
				};

				DateTime? dFilter = null;
				if (settings.IsDontImportTasksEndedAgo)
				{
					dFilter = DateTime.Today.AddDays(-settings.DontImportTasksEndedDaysAgo);
				}
				else if (filterRestrict != null)
				{
					dFilter = filterRestrict.Value;
				}

				if (dFilter != null)
				{
					if (_connection.IsEasyRedmine == false)
					{
						filtersClosedTask.Add("updated_on", GetDateGreatEqualFilterString(dFilter.Value, withTimePart: false));
					}
					else
					{
						filtersClosedTask.Add("last_updated_on", GetDateFilterStringForRedmine(from: dFilter.Value));
					}
				}


				closed = await GetTaskNamesByFilter(filtersClosedTask);
			}

			var tasks = opened.AsQueryable();
			if (closed != null)
			{
				tasks = tasks.Union(closed);
			}
			return tasks.ToList();
		}

		/// <summary>
		/// The current user is awaited before the REST request. The names are then converted to
		/// TaskNames, and those whose project is not in the projects cache are dropped.
		/// </summary>
		protected async Task<IList<TaskNames>> GetTaskNamesByFilter(NameValueCollection filters)
		{
			await _connection.CurrentUserAsync;

			var issueNames = await this._connection.RestClient.GetAll<IssueNamesList, IssueName>(filters);

			var result = issueNames.Select(x => x.ConvertToModel());
			var tasks = await ExcludeTaskNamessThatNoInProjects(result);
			return tasks.ToList();
		}

		private async Task<IEnumerable<TaskNames>> ExcludeTaskNamessThatNoInProjects(IEnumerable<TaskNames> tasks)
		{
			var projects = (await _connection.Cache.ProjectsNames.All()).ToList();
			var joind = tasks.Join(projects, t => t.ProjectId, p => p.Id.ToId(), (t, p) => t);
			return joind;
		}

		public async Task<TaskNames> GetTaskName(int taskId)
		{
			var t = await this._connection.RestClient.Get<IssueNamesItem>(taskId.ToId());
			return t.Item.ConvertToModel();
		}


		/// <summary>
		/// getTotal picks between reading every page and reading a single page. Parent names are
		/// looked up only among the issues fetched here, so a parent outside this result set gives
		/// a null ParentName.
		/// </summary>
		protected async Task<IList<Activity>> GetTasksByFilter(NameValueCollection filters, bool getTotal = true)
		{
			User user = await _connection.CurrentUserAsync;



			IList<ClientTypes.Issue> tasks = null;
			var rmgr = await this._client;
			if (getTotal == true)
			{
				tasks = rmgr.GetTotalObjectList<ClientTypes.Issue>(filters);
			}
			else
			{
				tasks = rmgr.GetObjectList<ClientTypes.Issue>(filters);
			}
			var parents = tasks.ToLookup(x => x.Id.ToId(), x => x.Subject);

			var statuses = await this._connection.Account.GetTaskStatuses();

			var userGroup = await _connection.Account.GetUserGroups();

			var issues = await ExcludeTasksThatNoInProjects(tasks);

			var customFields = await _connection.Account.GetAllIssueCustomField();

			return issues.Select(x => Mapping(x, user, parents, statuses, customFields, userGroup)).ToList<Activity>();
		}

		/// <summary>
		/// Looks up the parent's name in the cached activity names. Returns null when the issue has
		/// no parent or the lookup yields no entry.
		/// </summary>
		private async Task<string> TryToGetParentName(ClientTypes.Issue issue)
		{
			var parentIssue = issue.ParentIssue != null ? await _connection.Cache.ActivityNames.GetById(issue.ParentIssue.Id.ToStringId()) : null;
			var parentName = parentIssue?.Name;
			return parentName;
		}

		/// <summary>
		/// Loads one issue with watchers, journals and attachments, and maps it in full. A
		/// RedmineException becomes EntityNotFoundException. A null issue throws
		/// ServiceClientException inside the try.
		/// </summary>
		public async Task<RedmineActivity> Get(string taskId)
		{
			try
			{
				var parameters = new NameValueCollection { { "include", "watchers, journals, attachments" } };

				var rmgr = await this._client;
				var issue = rmgr.GetObject<ClientTypes.Issue>(taskId, parameters);

				if (issue == null)
				{
					throw new ServiceClientException("An error occurred while fetching issue details.");
				}

				var parent = await TryToGetParentName(issue);
				var statuses = await _connection.Account.GetTaskStatuses();
				IList<CustomField> customFields = await _connection.Account.GetAllIssueCustomField();
				var users = await this._connection.Account.GetUsers();
				var userGroups = await _connection.Account.GetUserGroups();

				var task = Mapping(issue, await _connection.CurrentUserAsync, parent, statuses, customFields, userGroups);

				// Watchers are matched by id to account users, with a minimal "watcher" User used
				// for unknown ids. A null watcher list is logged and replaced with an empty list.
				task.Watchers =
					issue.Watchers?
						.Select(w =>
						{
							var user = users.SingleOrDefault(u => u.Id.ToId() == w.Id);
							if (user == null)
							{
								user = new User
								{
									Id = w.Id.ToStringId(),
									Name = w.Name,
									RoleName = "watcher"
								};
							}
							return user;
						})
						.OrderBy(x => x.Name)
						.ToList();

				if (task.Watchers == null)
				{
					_logger.Warn($"GetTask({taskId}).Watchers is null");
					task.Watchers = new List<User>();
				}

				task.Journals = issue.Journals.Select(x => new JournalItem
				{
					Id = x.Id.ToStringId(),
					Note = x.Notes,
					TaskId = issue.Id.ToId(),
					ProjectId = issue.Project.Id.ToId(),
					CreatedOn = x.CreatedOn.GetValueOrDefault(),
					UserId = x.User.Id.ToId(),
					UserName = x.User.Name,
					Changes = x.Details.Select(d => new JournalPropertyChange
					{
						Type = d.Property,
						PropertyName = d.StatusId,
						OldValue = d.OldValue,
						NewValue = d.NewValue
					}).ToList()
				}).ToList();

				// Every journal becomes a JournalItem, but only journals with note text become
				// Messages, so a status-only change shows in Journals but not in Messages.
				task.Messages = issue.Journals
					.Where(x => string.IsNullOrEmpty(x.Notes) == false)
					.Select(x => new Message
					{
						Id = x.Id.ToStringId(),
						MessageText = x.Notes,
						TaskId = issue.Id.ToId(),
						ProjectId = issue.Project.Id.ToId(),
						PostDate = x.CreatedOn.GetValueOrDefault(),
						UserId = x.User.Id.ToId(),
						UserName = x.User.Name,
					})
					.ToList();

				// GetAsStream captures the attachment id and downloads only when it is invoked,
				// not while the task is being built.
				task.Attachments = issue.Attachments.Select(x => new Attachment
				{
					Id = x.Id.ToStringId(),
					TaskId = issue.Id.ToStringId(),
					Description = x.Description,
					PostDate = x.CreatedOn.GetValueOrDefault(),
					FileLength = x.FileSize,
					FileName = x.FileName,
					FileType = x.ContentType,
					GetAsStream = async () =>
					{
						return await _connection.Attachments.GetAsStream(x.Id);
					}
				}).ToList();

				// Runs last because it needs ProjectId, TaskTypeId and the raw values that Mapping
				// set.
				await MappingCustomFields(task);

				return task;
			}
			catch (RedmineException re)
			{
				throw new EntityNotFoundException(re.Message, re);
			}
		}

		/// <summary>
		/// An ILookup indexer returns an empty sequence for a missing key, so a parent outside
		/// parentNames gives a null name instead of an exception. Mapping failures are logged with
		/// the issue id and rethrown with their original stack.
		/// </summary>
		protected RedmineActivity Mapping(ClientTypes.Issue issue, User currentUser, ILookup<int, string> parentNames, IList<Model.TaskStatus> statuses, IList<CustomField> customFields, IList<UserGroup> userGroups)
		{
			var parentName = issue.ParentIssue?.Id is int id
				? parentNames[id]?.FirstOrDefault()
				: null;

			try
			{
				return Mapping(issue, currentUser, parentName, statuses, customFields, userGroups);
			}
			catch (Exception ex)
			{
				_logger.Error("An error occurred on Mapping Issue #{0}", issue.Id, ex);
				throw;
			}
		}

		/// <summary>
		/// Merges the task's raw values into the field definitions for its project and tracker.
		/// Definitions the task has values for take those values converted from server format.
		/// Definitions without values keep their defaults. Task fields with no matching definition
		/// are appended unchanged at the end. Duplicate field ids in the task are reduced to the
		/// first one.
		/// </summary>
		protected async Task MappingCustomFields(Activity task)
		{
			var fieldsValue = task.CustomFields.DistinctBy(x => x.Id).ToDictionary(x => x.Id);
			fieldsValue.ForEach(x => x.Value.Metadata.Entity = "issue");

			var customFields = (await GeIssueCustomFields(task.ProjectId, task.TaskTypeId)).ToList();

			foreach (var customField in customFields)
			{
				if (fieldsValue.TryGetValue(customField.Id, out CustomField taskCustomField))
				{
					fieldsValue.Remove(customField.Id);

					if (customField.FieldTypeEnum == FieldType.User)
					{
						// ConvertToValue leaves user-type values unchanged, so each key equals its
						// value. This step only drops stored ids that are not among the available
						// users.
						var values = customField.AvailableValues.Distinct().ToDictionary(x => ConvertToValue(customField, x, true));

						customField.Values = taskCustomField.Values
							.Where(x => x.IsNotNullOrEmpty())
							.Where(x => values.ContainsKey(x))
							.Select(x => values[x])
							.ToList();
					}
					else
					{
						// Example: a decimal value "1.5" sent by the server becomes "1,5" under a
						// current culture that uses a comma as decimal separator.
						customField.Values = taskCustomField.Values
						.Where(x => x.IsNotNullOrEmpty())
						.Select(x => ConvertToValue(customField, x, true))
						.ToList();
					}

				}
			}

			customFields.AddRange(fieldsValue.Select(x => x.Value));
			task.CustomFields = customFields;
		}

		/// <summary>
		/// Builds a RedmineActivity with every permission flag set to true. It is placed on the
		/// MyWork tab only when the current user is the assignee and the status exists and is not
		/// treated as completed.
		/// </summary>
		protected RedmineActivity Mapping(ClientTypes.Issue issue, User currentUser, string parentName, IList<Model.TaskStatus> statuses, IList<CustomField> customFields, IList<UserGroup> userGroups)
		{
			var activity = new RedmineActivity
			{
				Id = issue.Id.ToStringId(),
				Name = issue.Subject,
				Description = issue.Description,
				StartDate = issue.StartDate,
				EndDate = issue.DueDate,
				IsEndDateSelected = true,
				Progress = (int)Math.Round(issue.DoneRatio.GetValueOrDefault()),

				ProjectName = issue.Project?.Name,
				ProjectId = issue.Project?.Id.ToStringId(),

				CreatorName = issue.Author?.Name,
				CreatorId = issue.Author?.Id ?? 0,

				PriorityName = issue.Priority?.Name,
				PriorityId = issue.Priority?.Id.ToStringId(),

				TaskStatusId = issue.Status?.Id.ToStringId(),
				TaskStatusName = issue.Status?.Name,

				TaskVersionId = issue.FixedVersion?.Id,
				TaskVersionName = issue.FixedVersion?.Name,

				TaskTypeId = issue.Tracker?.Id.ToStringId(),
				TaskTypeName = issue.Tracker?.Name,

				CreationDate = issue.CreatedOn, //Created date
				LastModificationDate = issue.UpdatedOn, // Last modified date
				CanEdit = true,
				CanDelete = true,
				CanViewMembersAndAssignees = true,
				CanCreateTimeEntries = true,
				TaskStatusDeferred = false,
				IsPrivate = issue.IsPrivate
			};

			if (issue.AssignedTo != null)
			{
				activity.IsCurrentUserAssignee = CheckIfCurrentUserAssigneeTo(issue.AssignedTo.Id, issue.AssignedTo.Name, currentUser, userGroups);
			}

			try
			{
				// A float beyond decimal's range, or NaN, makes Convert.ToDecimal throw
				// OverflowException. The value is then capped at decimal.MaxValue instead of
				// failing the whole mapping.
				activity.EstimatedHours = Convert.ToDecimal(issue.EstimatedHours);
			}
			catch (OverflowException)
			{
				activity.EstimatedHours = decimal.MaxValue;
			}
			try
			{
				activity.ActualHours = Convert.ToDecimal(issue.SpentHours);
			}
			catch (OverflowException)
			{
				activity.ActualHours = decimal.MaxValue;
			}

			if (issue.AssignedTo != null)
			{
				activity.Assignees = new List<string> { issue.AssignedTo.Name };
			}
			else
			{
				activity.Assignees = new List<string>();
			}

			var status = statuses.FirstOrDefault(s => s.Id.ToId() == issue.Status.Id);

			if (activity.IsCurrentUserAssignee && status != null && !status.TreatAsCompleted)
			{
				activity.HomePageTab = Model.HomePageTab.MyWork;
			}
			else
			{
				activity.HomePageTab = 0;
			}

			if (issue.Status != null)
			{
				activity.TaskStatusId = issue.Status?.Id.ToStringId();
				activity.TaskStatusName = issue.Status?.Name;
			}

			if (issue.ParentIssue != null)
			{
				activity.ParentId = issue.ParentIssue.Id.ToStringId();
			}

			activity.ParentName = parentName;

			if (issue.Category != null)
			{
				activity.CategoryId = issue.Category.Id.ToId();
				activity.CategoryName = issue.Category.Name;
			}

			if (issue.AssignedTo != null)
			{
				activity.SingleAssignee = new User
				{
					Name = issue.AssignedTo.Name,
					Id = issue.AssignedTo.Id.ToStringId(),
					RoleName = "assignee"
				};
			}
			// The watcher flag can only be set here when the fetched issue includes watchers.
			// Lists built without them rely on SetIsCurrentUserWatcherForResult instead.
			if (issue.Watchers != null && issue.Watchers.Any(x => x.Id == currentUser.Id.ToId()))
			{
				activity.IsCurrentUserWatcher = true;
			}

			if (statuses != null)
			{
				activity.TaskStatusCompleted = statuses.FirstOrDefault(x => x.Id == activity.TaskStatusId)?.TreatAsCompleted ?? false;
			}

			if (issue.CustomFields != null)
			{
				// Each value's metadata comes from the definition with the same id. Without one,
				// minimal metadata is built from the field name, with Entity "issue". Empty values
				// are dropped, and a null value list becomes an empty list.
				activity.CustomFields = issue.CustomFields
					.Where(x => x != null)
					.Select(x =>
					{
						var meta = customFields.FirstOrDefault(x2 => x2.Id.ToId() == x.Id)?.Metadata;

						if (meta == null)
						{
							meta = new CustomFieldMetadata
							{
								Id = x.Id.ToStringId(),
								Name = x.Name,
								FieldName = x.Name,
								DisplayName = x.Name,
								Entity = "issue"
							};
						}

						return new CustomField(meta)
						{
							IsVisible = true,
							Values = x.Values?.Where(v => v.Info.IsNotNullOrEmpty()).Select(y => y.Info)?.ToList() ?? new List<string>()
						};
					})
					.ToList();
			}
			else
			{
				activity.CustomFields = new List<CustomField>();
			}

			return activity;
		}

		/// <summary>
		/// An assignee that matches a known group by both name and id counts for the current user
		/// only when the user's id is a key in that group's Users, and a group with null Users
		/// gives false. Otherwise the ids are compared directly. Example: assigned to group 7 with
		/// users 3 and 5, current user 5, gives true.
		/// </summary>
		protected bool CheckIfCurrentUserAssigneeTo(int identifierId, string identifierName, User currentUser, IList<UserGroup> userGroups)
		{
			var userGroup = userGroups?.FirstOrDefault(x => x.Name == identifierName && x.Id.ToId() == identifierId);
			if (userGroup != null)
			{
				if (userGroup.Users == null)
				{
					return false;
				}

				return Enumerable.Any(userGroup.Users, u => u.Key == currentUser.Id.ToId());
			}
			else
			{
				return currentUser.Id.ToId() == identifierId;
			}
		}

		/// <summary>
		/// Builds the outgoing issue. Priority, project, author, status, version and tracker
		/// objects are created every time, even for empty ids. Assignee, time activity, parent and
		/// category are set only when their ids are present. Custom field values are converted to
		/// server format.
		/// </summary>
		protected ClientTypes.Issue Mapping(Activity activity)
		{
			var issue = new ClientTypes.Issue
			{
				Id = activity.Id.ToId(),
				Subject = activity.Name,
				Description = activity.Description,

				StartDate = activity.StartDate,
				DueDate = activity.EndDate,
				DoneRatio = activity.Progress,

				Priority = new ClientTypes.IdentifiableName
				{
					Id = activity.PriorityId.ToId(),
					Name = activity.PriorityName
				},

				Project = new ClientTypes.Project
				{
					Name = activity.ProjectName,
					Id = activity.ProjectId.ToId()
				},

				Author = new ClientTypes.IdentifiableName
				{
					Id = activity.CreatorId.ToId(),
					Name = activity.CreatorName
				},

				Status = new ClientTypes.IssueStatus
				{
					Id = activity.TaskStatusId.ToId(),
					Name = activity.TaskStatusName
				},

				FixedVersion = new ClientTypes.IssueStatus
				{
					Id = activity.TaskVersionId.ToIdNullable(),
					Name = activity.TaskVersionName,
				},

				Tracker = new ClientTypes.IdentifiableName
				{
					Id = activity.TaskTypeId.ToId(),
					Name = activity.TaskTypeName
				},

				EstimatedHours = Convert.ToSingle(activity.EstimatedHours),

				IsPrivate = activity.IsPrivate
			};

			// An assignee whose id converts to an empty id is left out, so the issue carries no
			// AssignedTo at all.
			if (activity.SingleAssignee != null)
			{
				int? assigneeId = activity.SingleAssignee.Id.ToId();
				if (assigneeId.IsNotEmptyOrNullId())
				{
					issue.AssignedTo = new ClientTypes.IdentifiableName
					{
						Id = activity.SingleAssignee.Id.ToId(),
						Name = activity.SingleAssignee.Name
					};
				}
			}

			if (activity.TimeEntryActivityId.IsNotEmptyOrNullId())
			{
				issue.ActivityId = activity.TimeEntryActivityId;
			}

			if (activity.ParentId.IsNotEmptyId())
			{
				issue.ParentIssue = new ClientTypes.IdentifiableName
				{
					Id = activity.ParentId.ToId(),
					Name = activity.ParentName
				};
			}

			if (activity.TaskStatusCompleted == false)
			{
				issue.ClosedOn = null;
			}

			if (activity.CategoryId.IsNotEmptyOrNullId())
			{
				issue.Category = new ClientTypes.IdentifiableName
				{
					Id = activity.CategoryId.Value,
					Name = activity.CategoryName
				};
			}

			if (activity.CustomFields != null && activity.CustomFields.Count != 0)
			{
				issue.CustomFields = activity.CustomFields
					.Select(x => new ClientTypes.IssueCustomField
					{
						Id = x.Id.ToId(),
						Name = x.Name,
						Values = this.GetCustomFieldValue(x, fromServer: false)
					})
				.ToList();
			}

			return issue;
		}

		/// <summary>
		/// A field with null Values yields an empty list of values instead of null.
		/// </summary>
		private List<ClientTypes.CustomFieldValue> GetCustomFieldValue(CustomField x, bool fromServer)
		{
			return x.Values
				?.Select(y => new ClientTypes.CustomFieldValue { Info = ConvertToValue(x, y, fromServer) })
				.ToList() ?? new List<ClientTypes.CustomFieldValue>();
		}

		/// <summary>
		/// Converts in both directions. Dates read from the server as yyyy-MM-dd become
		/// current-culture short dates, and outgoing dates are parsed with DateTime.Parse (which
		/// throws on bad text) and sent as yyyy-MM-dd. Booleans in "true" or "false" text become
		/// "1" or "0". Decimals move between invariant and current culture. Other types, and values
		/// that fail to parse, are returned as they came.
		/// </summary>
		private string ConvertToValue(CustomField field, string value, bool fromServer)
		{
			if (field.FieldTypeEnum == FieldType.Date)
			{
				if (fromServer == true)
				{
					if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
					{
						return date.ToShortDateString();
					}
					else
					{
						_logger.Warn("Can't parse date field " + field.DisplayName + " value " + value);
					}
				}
				else
				{
					return DateTime.Parse(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				}
			}
			else if (field.FieldTypeEnum == FieldType.Boolean)
			{
				// bool.TryParse accepts only true/false text, so a stored "1" or "0" fails here
				// and is logged and returned unchanged.
				if (bool.TryParse(value, out bool res))
				{
					return res ? "1" : "0";
				}
				else
				{
					_logger.Warn("Can't parse boolean field " + field.DisplayName + " value " + value);
				}
			}
			else if (field.FieldTypeEnum == FieldType.Decimal)
			{
				if (value.IsNotNullOrEmpty())
				{
					// The parse culture is the source side and the format culture is the target
					// side. Example: sending "2,5" from a comma-decimal culture yields "2.5".
					if (decimal.TryParse(value, NumberStyles.Any, fromServer ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture, out decimal dres))
					{
						value = dres.ToString(fromServer ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
					}
					else
					{
						_logger.Warn("Can't parse decimal field " + field.DisplayName + " value " + value);
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Keeps only fields for issues. Each visible user-type field gets the account users' ids
		/// as available values and an id-to-name map. DistinctBy keeps the first name per id, so
		/// ToDictionary does not throw on duplicates.
		/// </summary>
		public async Task<IList<CustomField>> GeIssueCustomFields(string projectId, string trackerId)
		{
			var fields = await GeCustomFields(projectId.ToId(), trackerId.ToId());

			var issueFields = fields.Where(x => x.Metadata.Entity == "issue").ToList();

			var fieldUsers = issueFields.Where(x => x.FieldTypeEnum == FieldType.User && x.IsVisible).ToList();

			if (fieldUsers.Count > 0)
			{
				var users = await _connection.Account.GetUsers();
				foreach (var fieldUser in fieldUsers)
				{
					fieldUser.Metadata.AvailableValues = users.Select(x => x.Id).ToList();
					fieldUser.Metadata.ValuePairs = users.DistinctBy(x => x.Id).ToDictionary(x => x.Id, y => y.Name);
				}
			}

			return issueFields;
		}

		/// <summary>
		/// Passes no project or tracker and disables the sample-issue search, so only the shared
		/// API or the main-API list can supply fields. Only fields for projects are kept.
		/// </summary>
		public async Task<IList<CustomField>> GeProjectCustomFields()
		{
			var fields = await GeCustomFields(null, null, false);

			var projectFields = fields.Where(x => x.Metadata.Entity == "project").ToList();
			return projectFields;
		}

		/// <summary>
		/// Returns true for a visible field with an empty, non-null role list, or for any field
		/// sharing a role id with roles, which also sets Visible to true. Every other case sets
		/// Visible to false, including a visible field whose Roles is null. GeCustomFields calls it
		/// only for fields that are not visible.
		/// </summary>
		public bool AvailabilityCustomFieldByRole(CustomFieldExt customField, List<ClientTypes.MembershipRole> roles)
		{
			if (customField.Visible && customField.Roles?.Any() == false)
			{
				return true;
			}

			if (customField.Roles?.Any() == true)
			{
				var idMyRoles = new List<int>(roles.Select(i => i.Id));
				if (customField.Roles.Exists(role => idMyRoles.Contains(role.Id)))
				{
					customField.Visible = true;
					return true;
				}
			}

			customField.Visible = false;
			return false;
		}

		/// <summary>
		/// A null project id or no membership for the current user gives an empty role list.
		/// SingleOrDefault throws if the user appears in more than one membership.
		/// </summary>
		public async Task<List<ClientTypes.MembershipRole>> GetMyRoles(int? projectId)
		{
			if (projectId == null)
			{
				return new List<ClientTypes.MembershipRole>();
			}

			var rmgr = await this._client;
			var result = rmgr.GetTotalObjectList<ClientTypes.ProjectMembership>(
				new NameValueCollection
				{
					{ "project_id", projectId.ToStringId() }
				})
				.SingleOrDefault(x => x.User?.Id == _connection.AccountInfo.CurrentUser.Id.ToId());

			return result?.Roles ?? new List<ClientTypes.MembershipRole>();
		}

		/// <summary>
		/// Sources are tried in order. First the shared API when enabled, where any exception is
		/// logged and the next source is tried. Then the cached main-API list, whenever it is
		/// non-null, even if empty. With findInSameProject false the search stops there. Otherwise
		/// the fields of one sample issue are used, searched by project and tracker, then project
		/// only, then tracker only.
		/// </summary>
		protected async Task<IList<CustomField>> GeCustomFields(int? projectId, int? trackerId, bool findInSameProject = true)
		{
			// The config request runs outside the try below, so a failure here reaches the caller.
			var isSharedApiEnabled = (await (await _connection.Plugin).GetConfig()).Public.ApiEnabled;

			if (isSharedApiEnabled)
			{
				try
				{
					IList<CustomFieldExt> fields = await (await _connection.Plugin).GetCustomFields();

					if (fields == null)
					{
						return new List<CustomField>();
					}

					if (projectId.IsNotEmptyOrNullId())
					{
						var myRoles = await GetMyRoles(projectId.Value);
						// With a project given, a field is kept when it is visible or allowed by
						// the user's roles, and it also applies to all projects or lists this
						// project.
						fields = fields.Where(x => x.Visible || (AvailabilityCustomFieldByRole(x, myRoles))).Where(x => x.IsForAllProjects || x.Projects.Any(y => y.Id == projectId.Value.ToId())).ToList();
					}

					var clientCustomFields = fields.Select(Mapping).ToList();

					if (!trackerId.IsEmptyOrNullId())
					{
						clientCustomFields = clientCustomFields.Where(x => x.TaskTypes.Contains(trackerId.Value)).ToList();
					}

					_logger.Info($"Custom fields '{string.Join(",", clientCustomFields.Select(x => x.Name))}' found by Shared API");

					return clientCustomFields;
				}
				catch (Exception exc)
				{
					_logger.Error(exc, "Сustom fields cannot found by Shared API");
				}
			}

			var customFields = await _customFields;

			if (customFields != null)
			{
				var filteredCustomFields = customFields.Where(x => x.Visible).Select(Mapping);

				if (!trackerId.IsEmptyOrNullId())
				{
					filteredCustomFields = filteredCustomFields.Where(x => x.TaskTypes.Contains(trackerId.Value));
				}

				return filteredCustomFields.ToList();
			}

			if (!findInSameProject)
			{
				return new List<CustomField>();
			}

			_logger.Info("Find custom fields with tracker in project");

			var filter = new NameValueCollection
			{
				{ "project_id", projectId.ToStringId() },
				{ "tracker_id", trackerId.ToStringId() },
				{ "limit", "1" }
			};

			// The first two searches need both ids. A ForbiddenException in either just moves on
			// to the next, broader filter.
			if (projectId.IsNotEmptyOrNullId() && trackerId.IsNotEmptyOrNullId())
			{
				try
				{
					var task1 = (await GetTasksByFilter(filter, false)).FirstOrDefault();

					if (task1 != null)
					{
						return SkipCustomFieldValues(task1.CustomFields);
					}
				}
				catch (ForbiddenException) { }

				_logger.Info("Find custom fields without tracker");

				filter.Remove("tracker_id");

				try
				{
					var task2 = (await GetTasksByFilter(filter, false)).FirstOrDefault();

					if (task2 != null)
					{
						return SkipCustomFieldValues(task2.CustomFields);
					}
				}
				catch (ForbiddenException) { }
			}

			_logger.Info("Find custom fields without tracker and project");
			filter.Remove("project_id");

			// The last search filters by tracker alone, so without a tracker there is nothing to
			// search and an empty list is returned.
			if (trackerId.IsEmptyOrNullId())
			{
				return new List<CustomField>();
			}

			try
			{
				var task3 = (await GetTasksByFilter(filter, false)).FirstOrDefault();

				if (task3 != null)
				{
					return SkipCustomFieldValues(task3.CustomFields);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}

			return new List<CustomField>();
		}

		/// <summary>
		/// Maps a main-API definition. Its default value, if any, becomes the field's single
		/// initial value. No value-to-label map is built.
		/// </summary>
		private CustomField Mapping(ClientTypes.CustomField x)
		{
			var metadata = new CustomFieldMetadata
			{
				Id = x.Id.ToStringId(),
				Name = x.Name,
				FieldName = x.Name,
				DisplayName = x.Name,
				IsRequired = x.IsRequired,
				IsMultiple = x.Multiple,
				DefaultValue = x.DefaultValue,
				FieldTypeEnum = ToFieldType(x.FieldFormat),
				Regexp = x.Regexp,
				Entity = x.CustomizedType,
				Roles = x.Roles?.Select(y => y.Id.ToId()).ToList() ?? new List<int>(),
				AvailableValues = x.PossibleValues?.Select(y => y.Value).ToList() ?? new List<string>(),
				TaskTypeIds = x.Trackers?.Select(t => t.Id.ToId()).ToList() ?? new List<int>()
			};

			return new CustomField(metadata)
			{
				IsVisible = x.Visible,
				Values = x.DefaultValue.IsNotNullOrEmpty() ? new List<string> { x.DefaultValue } : new List<string>(),
			};
		}

		/// <summary>
		/// Like the main-API mapping, but it also builds a value-to-label map, using the value
		/// itself when the label is empty. DistinctBy keeps ToDictionary from throwing on repeated
		/// values.
		/// </summary>
		private CustomField Mapping(CustomFieldExt x)
		{
			var metadata = new CustomFieldMetadata
			{
				Id = x.Id.ToStringId(),
				Name = x.Name,
				FieldName = x.Name,
				DisplayName = x.Name,
				IsRequired = x.IsRequired,
				IsMultiple = x.Multiple,
				DefaultValue = x.DefaultValue,
				FieldTypeEnum = ToFieldType(x.FieldFormat),
				Regexp = x.Regexp,
				Entity = x.CustomizedType,
				Roles = x.Roles?.Select(y => y.Id.ToId()).ToList() ?? new List<int>(),
				AvailableValues = x.PossibleValues?.Select(y => y.Value) is IEnumerable<string> res ? new List<string>(res) : new List<string>(),
				ValuePairs = x.PossibleValues?.DistinctBy(d => d.Value).ToDictionary(k => k.Value, v => string.IsNullOrEmpty(v.Label) ? v.Value : v.Label) ?? new Dictionary<string, string>(),
				TaskTypeIds = x.Trackers?.Select(t => t.Id.ToId()).ToList() ?? new List<int>()
			};

			return new CustomField(metadata)
			{
				IsVisible = x.Visible,
				Values = x.DefaultValue.IsNotNullOrEmpty() ? new List<string> { x.DefaultValue } : new List<string>(),
			};
		}

		/// <summary>
		/// Unknown formats are logged and treated as String. A null format also lands in the
		/// default case.
		/// </summary>
		private FieldType ToFieldType(string redmineFieldFormat)
		{
			switch (redmineFieldFormat)
			{
				case "string":
				case "easy_lookup":
				case "email":
					return FieldType.String;
				case "int":
					return FieldType.Integer;
				case "float":
				case "easy_percent":
					return FieldType.Decimal;
				case "date":
					return FieldType.Date;
				case "list":
				case "easy_contact_country_select":
				case "enumeration":
					return FieldType.List;
				case "bool":
					return FieldType.Boolean;
				case "text":
					return FieldType.TextArea;
				case "link":
					return FieldType.Hyperlink;
				case "version":
					return FieldType.Version;
				case "user":
					return FieldType.User;
				case "attachment":
					return FieldType.File;
				default:
					_logger.Error($"Incorrect Custom Field format: '{redmineFieldFormat}'");
					return FieldType.String;
			}
		}

		/// <summary>
		/// Clears the sample issue's values in place, so they are not shown as values or defaults
		/// for another task.
		/// </summary>
		private IList<CustomField> SkipCustomFieldValues(IList<CustomField> customFields)
		{
			customFields.ForEach(x => x.Values = new List<string>());
			return customFields;
		}

		/// <summary>
		/// Unauthorized and forbidden responses are logged at debug level and give null, while a
		/// null list gives an empty one. The difference matters: null lets GeCustomFields fall
		/// through to the sample-issue search, while an empty list is returned as is.
		/// </summary>
		protected async Task<IList<ClientTypes.CustomField>> GetCustomFieldValuesInternal()
		{
			try
			{
				var rmgr = await this._client;
				var values = rmgr.GetTotalObjectList<ClientTypes.CustomField>(new NameValueCollection());
				if (values == null)
				{
					return new List<ClientTypes.CustomField>();
				}

				return values;
			}
			catch (UnauthorizedException exUnauthorized)
			{
				_logger.Debug("Custom fields not allowed via main api", exUnauthorized);
			}
			catch (ForbiddenException exForbidden)
			{
				_logger.Debug("Custom fields not allowed via main api", exForbidden);
			}
			return null;
		}

		#endregion Task

		/// <summary>
		/// The date is converted to UTC before formatting. Without the time part, the UTC date is
		/// kept and its time forced to midnight. Example: local midnight in a zone two hours ahead
		/// of UTC is 22:00 of the previous UTC day, so the filter starts on that previous day.
		/// </summary>
		private static string GetDateGreatEqualFilterString(DateTime date, bool withTimePart = false)
		{
			if (!withTimePart)
			{
				return ">=" + date.ToUniversalTime().ToString("yyyy-MM-ddT00\\:00\\:00Z");
			}
			else
			{
				return ">=" + date.ToUniversalTime().ToString("yyyy-MM-ddTHH\\:mm\\:ssZ");
			}
		}

		/// <summary>
		/// Builds a "from|to" range as yyyy-MM-dd without any UTC conversion. A start alone gets an
		/// end ten years after today. An end alone gives "|to", and neither gives "|".
		/// </summary>
		private static string GetDateFilterStringForRedmine(DateTime? from, DateTime? to = null)
		{
			if (from != null && to != null)
			{
				return from.Value.ToString("yyyy-MM-dd") + "|" + to.Value.ToString("yyyy-MM-dd");
			}
			else if (from == null && to != null)
			{
				return "|" + to.Value.ToString("yyyy-MM-dd");
			}
			else if (from == null && to == null)
			{
				return "|";
			}
			else
			{
				to = to ?? DateTime.Today.AddYears(10);
				return from.Value.ToString("yyyy-MM-dd") + "|" + to.Value.ToString("yyyy-MM-dd");
			}
		}

		/// <summary>
		/// Throws ReadOnlyLicenseException when the license is read-only. Write methods call it
		/// before any request so nothing is sent in that mode.
		/// </summary>
		private void CheckLicenseBeforeUpdate()
		{
			if (_licenseService.License.IsReadOnly)
			{
				throw new ReadOnlyLicenseException("The Add-In works in Read Only mode.");
			}
		}
	}
}
