/*
 * Keeps Outlook tasks and a task calendar in step with activities read from a connection. A full
 * Sync pulls pages of items modified since the stored last-success date. It writes each item into
 * a name cache, the task folder and, depending on settings, the calendar. It then saves the page's
 * returned date and repeats until that date is empty or stops moving. Notifications for single
 * items come through Handle, which delays and then calls SyncTaskAsync. While tasks sync, their
 * descriptions are matched against patterns to guess a rich-text format, which is stored in UI
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Code;
using Evtalix.Model;
using Evtalix.Office.Outlook.Extensions;
using static Evtalix.Office.Outlook.Suppressor;
using Evtalix.Services;
using Evtalix.Services.Events;
using Caliburn.Micro;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Sync
{
	public class TaskSyncService : QuickSyncServiceBase, IHandle<TaskNotifyEventBase>
	{
		private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();
		private readonly Func<Task<IConnection>> _conFunc;
		private readonly ISettingsProvider<UiSettings> _uiSettingsProvider;
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// These patterns are tried in the order textile, markdown, html, so the first match wins:
		/// a description with both an underscore-wrapped word and a line starting with a double
		/// hash counts as Textile.
		/// </summary>
		private readonly Regex textileRegExp = new Regex("_\\w+_|^h[123]\\.", RegexOptions.Multiline);
		private readonly Regex markdownRegExp = new Regex("\\*{2}\\w+\\*{2}|^#{1,3}\\s", RegexOptions.Multiline);
		private readonly Regex htmlRegExp = new Regex("</p>|</strong>|</em>");

		/// <summary>
		/// The service is active when either task sync or calendar-by-task sync is switched on.
		/// </summary>
		public override bool IsEnabled => AddinSettings.IsSyncTasks || AddinSettings.IsSyncCalendarByTask;

		public override int Order => 910;

		public SyncServiceProgressInfo SyncProgressInfo { get; set; }

		public TaskSyncService(Func<Task<IConnection>> _conFunc, ISettingsProvider<UiSettings> uiSettingsProvider,
			IEventAggregator eventAggregator)
		{
			this._conFunc = _conFunc;
			_uiSettingsProvider = uiSettingsProvider;
			_eventAggregator = eventAggregator;
			Name = (ProductInfo.Current.IsEp ? Evtalix.Office.Outlook.Properties.OlResx.SyncService_Progress_Activities : Evtalix.Office.Outlook.Properties.OlResx.SyncService_Progress_Issues);
		}

		/// <summary>
		/// The work is started without being awaited, so the publisher returns at once and any
		/// exception, including the one for an empty id, stays on the unobserved task.
		/// </summary>
		public void Handle(TaskNotifyEventBase message)
		{
			Task.Run(async delegate
			{
				await Task.Delay(1300);
				int taskId = message.TaskId;
				_logger.Debug("Update request for #{0}", taskId);
				if (taskId.IsEmptyId())
				{
					throw new ArgumentNullException("Id");
				}
				await SyncTaskAsync(taskId, message.SetAsUnread);
				_logger.Trace("Item #{0} updated", taskId);
			});
		}

		/// <summary>
		/// When setAsUnread is false, both folders are wrapped in unread suppressors while
		/// updating; a null in a using block is allowed, so with setAsUnread true nothing is
		/// suppressed. An item the server no longer finds is deleted from both the task folder and
		/// the task calendar.
		/// </summary>
		public async Task SyncTaskAsync(int taskId, bool setAsUnread)
		{
			SyncData sync = (await _conFunc()).Sync;
			try
			{
				_logger.Info(string.Format("Syncing item #{0}.", taskId));
				Activity t = await sync.GetTask(taskId.ToStringId());
				using (setAsUnread ? null : UnReadSuppressor.SuppressFor(_outlookConnection.Tasks))
				{
					using (setAsUnread ? null : UnReadSuppressor.SuppressFor(_outlookConnection.TaskCalendar))
					{
						if (AddinSettings.IsSyncTasks)
						{
							await _outlookConnection.Tasks.Update(t);
						}
						if (AddinSettings.IsSyncCalendarByTask)
						{
							if (AddinSettings.IsSyncCalendarByTaskOnlyAssignedToMe)
							{
								if (t.IsCurrentUserAssignee)
								{
									await _outlookConnection.TaskCalendar.Update(t);
									return;
								}
							}
							else
							{
								await _outlookConnection.TaskCalendar.Update(t);
							}
						}
						return;
					}
				}
			}
			catch (EntityNotFoundException)
			{
				await _outlookConnection.Tasks.Delete(taskId);
				await _outlookConnection.TaskCalendar.Delete(taskId);
			}
		}

		private async Task UpdateInCache(Activity activity, IConnection connection)
		{
			await connection.Cache.ActivityNames.AddVal(TaskNames.FromActivity(activity));
		}

		public override async Task Sync(CancellationToken ts)
		{
			IConnection connection = await _conFunc();
			SyncData sync = connection.Sync;
			DateTime? lastSuccessfullTaskSync = AddinSettings.LastSuccessfullTaskSync;
			_logger.Info($"Sync started for items modified since {lastSuccessfullTaskSync}.");

			// A first sync is one with no stored date or a date equal to DateTime.MinValue; only
			// then is unread marking suppressed for the whole run.
			bool isFirstSync = !lastSuccessfullTaskSync.HasValue || lastSuccessfullTaskSync.GetValueOrDefault() == DateTime.MinValue;

			using (isFirstSync ? UnReadSuppressor.SuppressFor(_outlookConnection.Tasks) : null)
			using (isFirstSync ? UnReadSuppressor.SuppressFor(_outlookConnection.TaskCalendar) : null)
			{
				while (true)
				{
					// The date is re-read on every pass, and the loop's last check compares the
					// page's returned date against this value.
					lastSuccessfullTaskSync = AddinSettings.LastSuccessfullTaskSync;
					_logger.Debug($"Syncing items modified since {lastSuccessfullTaskSync}.");
					if (SyncProgressInfo != null)
					{
						// A null date still yields a single space here, because null differs from
						// MinValue and " " + null is " ".
						SyncProgressInfo.SubSubject = (lastSuccessfullTaskSync != DateTime.MinValue) ? " " + lastSuccessfullTaskSync?.ToShortDateString() : "";
						_eventAggregator.PublishOnBackgroundThread(SyncProgressInfo);
					}
					// Item1 is the page of changed activities; Item2 is the latest change date the
					// page reached, or null.
					Tuple<IList<Activity>, DateTime?> tuple = await sync.GetTasksModifiedFromSkipTop(lastSuccessfullTaskSync);
					IList<Activity> mytasks = tuple.Item1;
					await _logger.DoInApplicationDispatcherAsync(async delegate
					{
						foreach (Activity activity in mytasks)
						{
							await UpdateInCache(activity, connection);
							if (AddinSettings.IsSyncTasks)
							{
								await _outlookConnection.Tasks.Update(activity);
								TryToDetectDescriptionFormat(connection, activity);
							}
							// Cancellation is checked between steps, so a cancel thrown mid-page
							// leaves before the page's date is saved and the same page is fetched
							// again next time.
							ts.ThrowIfCancellationRequested();
							if (AddinSettings.IsSyncCalendarByTask)
							{
								if (AddinSettings.IsSyncCalendarByTaskOnlyAssignedToMe)
								{
									if (activity.IsCurrentUserAssignee)
									{
										await _outlookConnection.TaskCalendar.Update(activity);
									}
								}
								else
								{
									await _outlookConnection.TaskCalendar.Update(activity);
								}
							}
							ts.ThrowIfCancellationRequested();
							// The description is cleared once the item is written and format
							// detection has run; nothing later in this loop reads it.
							activity.Description = string.Empty;
						}
					}, "Sync");
					DateTime? item = tuple.Item2;
					if (item.HasValue)
					{
						// The date is saved under the "Sync" key so the next pass and the next run
						// continue from it.
						AddinSettings addinSettings = SettingsProvider.LoadSettings<AddinSettings>("Sync");
						addinSettings.LastSuccessfullTaskSync = item;
						SettingsProvider.SaveSettings(addinSettings, "Sync");
						_logger.Info($"Sync completed for items modified before '{item}'.");
					}
					ts.ThrowIfCancellationRequested();
					if (!item.HasValue && mytasks.Count > 0)
					{
						_logger.Warn("Sync break: latest changed item date is empty but list has items.");
						break;
					}
					if (!item.HasValue)
					{
						_logger.Warn("Sync break: latest changed item date is empty.");
						break;
					}
					// Example: a stored date of 10:00 and a returned 10:00 ends the loop; a
					// returned 11:00 starts another page from 11:00.
					if (item == lastSuccessfullTaskSync)
					{
						_logger.Trace("Sync completed: latest changed item date is same as a 'before' date.");
						break;
					}
				}
			}
			if (isFirstSync)
			{
				EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.Task);
			}
			// These two steps run only when the loop ends without an exception, since they are not
			// in a finally block.
			_outlookConnection.Store.RootFolder.Projects.Unmovable();
			OutlookExtensions.ReleaseCOMObjects();
		}

		/// <summary>
		/// Detection runs only while the server's format is Any and the stored type is still
		/// UnKnown, so once a type is stored later items skip it. Errors are logged and swallowed
		/// so they never stop the sync.
		/// </summary>
		private void TryToDetectDescriptionFormat(IConnection connection, Activity task)
		{
			try
			{
				if (connection.Metadata.DesctiptionFormat == Evtalix.Services.DesctiptionFormat.Any && _uiSettingsProvider.Get("TryToDetectDescriptionFormat").TypeOfRichText == TypeOfRichText.UnKnown)
				{
					string description = task.Description;
					if (string.IsNullOrEmpty(description))
					{
						return;
					}
					if (textileRegExp.IsMatch(description))
					{
						StoreTypeOfRichText(TypeOfRichText.Textile);
					}
					else if (markdownRegExp.IsMatch(description))
					{
						StoreTypeOfRichText(TypeOfRichText.Markdown);
					}
					else if (htmlRegExp.IsMatch(description))
					{
						StoreTypeOfRichText(TypeOfRichText.Html);
					}
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Error detecting rich text type by description content.");
			}
		}

		private void StoreTypeOfRichText(TypeOfRichText type)
		{
			_uiSettingsProvider.UpdateSettings(delegate(UiSettings x)
			{
				x.TypeOfRichText = type;
			}, "StoreTypeOfRichText");
			_logger.Debug($"Type of rich text detected: {type}");
		}
	}
}
