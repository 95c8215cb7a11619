/*
 * Handles Outlook ribbon callbacks for a task running pane and a find-by-id button. The pane
 * toggle finds the explorer window from the ribbon context, or else the active explorer, and opens
 * or closes the pane manager attached to it. The find button is enabled only while _findTask is
 * null and syncing is allowed. FindById first looks for a local Outlook task with the typed id,
 * then asks the service cache and shows the activity by publishing an event.
 */
namespace Evtalix.Office.Outlook.Ui
{
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Threading.Tasks;
	using System.Windows;
	using Evtalix.EasyProjects.Ui.Events;
	using Evtalix.Framework;
	using Evtalix.Framework.Events;
	using Evtalix.Framework.Settings;
	using Evtalix.Framework.Ui.Events;
	using Evtalix.Model;
	using Evtalix.Model.Adapters;
	using Evtalix.Office.Common;
	using Evtalix.Office.Outlook.Properties;
	using Evtalix.Services;
	using Microsoft.Office.Interop.Outlook;
	using Caliburn.Micro;
	using Evtalix.TimeTracker.Ui.Model;
	using Task = System.Threading.Tasks.Task;
	using Microsoft.Office.Core;

	public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase
		, IHandle<SettingChanged<ClientSettings>>
		, IHandle<SyncServiceProgressInfo>
		, IHandle<ShowMyAssigneeFolderRequest>
		, IHandle<AppInitialized>
	{
		public void OpenTogglePane(IRibbonControl sender, bool pressed)
		{
			var explorer = sender.Context as Explorer;
			var wnd = explorer != null ? explorer.Wrap() : null;
			// When the ribbon context is not an Explorer, the active explorer window is used
			// instead.
			if(wnd == null)
			{
				var oflWnd = OlApplicationWrapper.GetActiveExplorer();
				wnd = oflWnd.Wrap();
			}
			var manager = ExplorerAttacher?.GetExplorerAttached<CustomPanesManager>(wnd);
			// Telemetry is recorded even when no pane manager is attached, since the manager calls
			// are null-conditional.
			if(pressed)
			{
				EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.TaskRunningPane);
				manager?.Open();
			}
			else
			{
				EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.TaskRunningPaneClosed);
				manager?.Close();
			}
		}

		public bool GetTaskRunningPanePressed(IRibbonControl control)
		{
			var explorer = control.Context as Explorer;
			var wnd = explorer != null ? explorer.Wrap() : null;
			// There is no fallback to the active explorer here, and a missing manager or pane
			// reads as not pressed.
			return ExplorerAttacher?.GetExplorerAttached<CustomPanesManager>(wnd)?.Pane?.IsVisible ?? false;
		}

		public bool GetToggleStatePressed(IRibbonControl control)
		{
			var settings = SettingsManager.LoadSettings<PanesSettings>("IsPaneChecked");
			// control.Tag must name a bool property of PanesSettings, and that property's value
			// becomes the toggle's pressed state.
			return (bool)settings.GetType().GetProperty(control.Tag).GetValue(settings);
		}



		public bool ButtonFindByIdGetEnabled(IRibbonControl sender)
		{
			return GetCanSyncAll() && _findTask == null;
		}

		public string ButtonFindByIdGetSupertip(IRibbonControl sender)
		{
			// While a search runs, the tooltip is replaced by a fixed progress text.
			return _findTask == null
				? getSupertip(sender)
				: "Searching...";
		}

		public async Task FindById()
		{
			var task = OlConnection.Tasks.Get(_findText.ToId())?.FirstOrDefault();
			if(task != null)
			{
				task.Display();
			}
			else
			{
				// The service connection is used only when no local Outlook task matches the id.
				var connection = await _connection();
				TaskNames names = await connection.Cache.ActivityNames.TryGetById(_findText);
				// An empty id in the result counts as not found, the same as a null result.
				if(names == null || names.Id.IsEmptyId())
				{
					MessageBox.Show(string.Format(OlResx.DisplayRequest_NotFoundById, _findText)
					                , OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK
					                , MessageBoxImage.Warning);
					CleanFindById();
					return;
				}
				connection = await _connection();
				ActivityDetails activity = await connection.Ui.GetActivityDetails(names.Id);
				PublishEvent(new ShowActivityEvent {Activity = activity.Activity});
			}
			// Search state is reset on this path and on the not-found path above before its early
			// return.
			CleanFindById();
		}
	}
}
