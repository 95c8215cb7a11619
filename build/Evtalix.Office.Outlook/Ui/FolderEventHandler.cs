/*
 * Intercepts Outlook moves of add-in task items and turns a move between project folders into a
 * project change on the backend. The constructor subscribes to the wrapper's BeforeAddinItemMove
 * event. The handler filters, debounces and confirms the move, then ChangeItemProject updates the
 * activity's project. On success the original Outlook item is deleted in the background under
 * suppression, while moves outside the store's folders, declined confirmations and failed updates
 * are cancelled.
 */
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Services;
using Evtalix.Services.Events;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows;
using Activity = Evtalix.Model.Activity;
using TaskItem = Microsoft.Office.Interop.Outlook.TaskItem;
using Object = System.Object;

namespace Evtalix.Office.Outlook.Ui
{
	public class FolderEventHandler
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private readonly OlApplicationWrapper _olApplicationWrapper;
		private readonly OutlookConnection _outlookConnection;
		private readonly TaskLocator _locator;
		private readonly Func<Task<IConnection>> _conFunc;
		private readonly IMessageService _messageService;
		private readonly IEventAggregator _aggregator;

		/// <summary>
		/// Together with lastToPath and lastMoveTime, this detects a repeated event for the same
		/// item and target folder within 3 seconds.
		/// </summary>
		private string lastItemEntryID;
		private string lastToPath;
		/// <summary>
		/// Starts one day in the past, so the first move can never fall inside the 3-second window.
		/// </summary>
		private DateTime lastMoveTime = DateTime.Now.AddDays(-1);

		public FolderEventHandler(
			OlApplicationWrapper olApplicationWrapper,
			OutlookConnection outlookConnection,
			TaskLocator locator,
			Func<Task<IConnection>> conFunc,
			IMessageService messageService,
			IEventAggregator aggregator)
		{
			_olApplicationWrapper = olApplicationWrapper;
			_outlookConnection = outlookConnection;
			_locator = locator;
			_conFunc = conFunc;
			_messageService = messageService;
			_aggregator = aggregator;

			// Setup event handlers
			_olApplicationWrapper.BeforeAddinItemMove += OlApplicationWrapperOnBeforeItemMove;
		}

		private void OlApplicationWrapperOnBeforeItemMove(
			object sender,
			CancelMoveEventArgs<object, FolderWrapper, FolderWrapper> args)
		{
			// Verify if item is of valid type
			if (!AddinItemsFilter.IsValidItem(args.Value))
				return;

			//Move only between project folders
			if (!_outlookConnection.Store.IsItStoreFolder(args.To))
			{
				_logger.Warn("An attempt to move item outside addin project folders.");
				MessageBox.Show("You can move tasks only between project folders.", "Move task", MessageBoxButton.OK);
				args.Cancel = true;
				return;
			}


			// Lets get outlook task
			var adapter = new TaskAdapter((TaskItem) args.Value, false);

			// Task ids under global suppression pass through with no confirmation and no
			// cancellation.
			if (Suppressor.Global.IsSuppressedFor(adapter.TaskId)) return;

			_logger.Debug($"Moving #{adapter.TaskId} from '{args.From.FolderPath}' to '{args.To.FolderPath}'...");

			// hack: repeatable enter for the task with time interval less then 3 secs
			if (DateTime.Now.Subtract(lastMoveTime).TotalSeconds <= 3 && lastItemEntryID == adapter.EntryID &&
			    lastToPath == args.To.FolderPath)
			{
				// Example: once a move of item A to folder P finishes at 10.0 s, a second event
				// for A to P at 12.5 s is skipped, while one at 13.5 s, or one for another folder,
				// is processed again.
				_logger.Debug("Skipping. last item move was less then 3 seconds ago and item and path are same.");
				return;
			}

			// The entry id and target path are recorded before the prompt, but lastMoveTime only
			// at the end, so a declined prompt returns early and keeps the earlier time.
			lastItemEntryID = adapter.EntryID;
			lastToPath = args.To.FolderPath;

			_logger.Debug("Showing item project change confirmation for #{0}", adapter?.TaskId);

			// Showing confirmation and proceeding if user agrees
			if (_messageService.Show(string.Format(Evtalix.Resrces.EpUiResx.TaskChangeProject_Confirmation, args.To.Name), Evtalix.Resrces.EpUiResx.Confirmation_Title, MessageButton.YesNo, MessageImage.Question) != MessageResult.Yes)
			{
				args.Cancel = true;
				return;
			}

			// Update project and delete item
			var success = false;
			// success stays false unless ChangeItemProject has returned true by the time it is
			// checked below, and any other outcome cancels the move.
			_olApplicationWrapper.ExecuteWithProgressDialogForActiveExplorer(async () =>
			{
				success = await ChangeItemProject(adapter, args.To);
			}, _logger, nameof(OlApplicationWrapperOnBeforeItemMove));

			if (success)
			{
				// Task here was copied to another project, lets delete old one, remove event will clean up previous task
				Task.Run(async () =>
				{
					// The move itself goes ahead; the old item is deleted one second later on a
					// thread-pool task, with its Id under global suppression while Delete runs.
					await Task.Delay(1000);
					using (Suppressor.Global.SuppressFor(adapter.Id)) adapter.Delete();
				});
			}
			else
			{
				args.Cancel = true;
			}

			// Reached only after the user confirmed, whether or not the project change succeeded.
			lastMoveTime = DateTime.Now;
		}

		/// <summary>
		/// Returns true only after the activity with its new ProjectId is saved. A folder with no
		/// matching project shows a message, publishes a Deleted notification for the task and
		/// returns false.
		/// </summary>
		private async Task<bool> ChangeItemProject(TaskAdapter adapter, FolderWrapper to)
		{
			var project = await _locator.GetProject(to);
			if (project == null)
			{
				_logger.Warn($"Project {to.Name}' not found.");
				await _messageService.ShowAsync($"Project '{to.Name}' not found", "", MessageButton.OK, MessageImage.None);
				_aggregator.PublishOnBackgroundThread(new TaskNotifyEventBase(adapter.TaskId, EntityEventType.Deleted));
				return false;
			}
			
			var con = await _conFunc();

			// The current activity is re-read so the update carries its latest fields, and the
			// adapter's ProjectId is set to the same project.
			var latestActivity = await con.Ui.InlineEditData.GetActivity((adapter.TaskId.ToStringId()));
			latestActivity.ProjectId = project.Id;
			adapter.ProjectId = project.Id.ToId();

			// Task locations are cleaned up both before and after the update, each time from a
			// fresh GetTaskLocations call on the activity that already holds the new ProjectId;
			// any exception here is shown to the user and returns false.
			try
			{
				(await _locator.GetTaskLocations(latestActivity))
					.Apply(x => x.Cleanup());


				await con.Ui.InlineEditData.UpdateActivity(latestActivity);
				_logger.Debug($"#{adapter.TaskId} project is updated.");

				(await _locator.GetTaskLocations(latestActivity))
					.Apply(x => x.Cleanup());


				return true;
			}
			catch (Exception e)
			{
				await _messageService.ShowAsync(
					$"An exception has occurred while changing item project. Details: {e.Message}",
					"Error", MessageButton.OK, MessageImage.Error);
				return false;
			}
		}
	}
}
