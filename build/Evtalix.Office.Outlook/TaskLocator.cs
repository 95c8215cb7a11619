/*
 * Works out which Outlook folders an activity belongs in and builds the folder chains for its
 * project and parent tasks from names in the connection's cache. A list of project ids from the
 * calendar sync settings is loaded at construction and reloaded on every settings-change message.
 * For EP, that list keeps activities of synced projects out of My Work. GetProject maps a folder
 * under the projects folder back to its project by name, then falls back to a lookup that also
 * uses the parent folder names.
 */
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Office.Outlook.ViewModels;
using Evtalix.Services;
using Caliburn.Micro;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook
{
	public class TaskLocator : IHandle<SettingChanged<CalendarSyncSettings>>
	{
		public TaskLocator(OutlookConnection outlookConnection, Func<Task<IConnection>> _connection, ISettingsProvider settingsProvider)
		{
			_outlookConnection = outlookConnection;
			this._connection = _connection;
			_settingsProvider = settingsProvider;

			fillCalendatProjectsCache();
		}

		public async Task<IEnumerable<Folders.FolderWrapper>> GetTaskLocations(Activity activity)
		{
			RootFolder rootFolder = _outlookConnection.Store.RootFolder;

			IConnection con = await _connection();
			// The project chain includes the project itself. The task chain below excludes the
			// activity, so the result is the folder of its nearest parent task, or the project
			// folder when it has no parents.
			Folders.FolderWrapper taskFolder = await CreateHierarchyFolder<ProjectNames>(rootFolder.Projects, activity.ProjectId.ToId(), (id) => con.Cache.ProjectsNames.GetById(id.Value.ToStringId()), (folder, name) => new TaskInProjectsFolder(folder, name), createFolderForSelf: true);
			taskFolder = await CreateHierarchyFolder<TaskNames>(taskFolder, activity.Id.ToId(), (id) => con.Cache.ActivityNames.GetById(id.Value.ToStringId()), (folder, name) => new ParentTaskFolder(folder, name), createFolderForSelf: false);

			if (activity.HomePageTab == HomePageTab.NotQueried)
			{
				_logger.Error("Task tab not queried. id: {0}", activity.Id);
				// The activity object itself is changed here, so later readers see Absent.
				activity.HomePageTab = HomePageTab.Absent;
			}

			var result = new List<Folders.FolderWrapper> {
				rootFolder.Projects,
				taskFolder
			};

			// For EP with sync on and the activity's project in the synced list, My Work is left
			// out. In every other case an activity whose tab is MyWork gets it.
			if (!ProductInfo.Current.IsEp || _calendarProjectsIds == null || !_calendarProjectsIds.Contains(activity.ProjectId.ToId()))
				if (activity.HomePageTab == HomePageTab.MyWork)
				{
					result.Add(rootFolder.MyWork);
				}

			if (activity.IsCurrentUserWatcher && ProductInfo.Current.IsRedmine)
			{
				result.Add(rootFolder.MyWatched);
			}

			return result;
		}

		public async Task<ProjectNames> GetProject(IFolder folder)
		{
			string projectsFolderPath = _outlookConnection.Store.RootFolder.Projects.FolderPath;

			// The projects folder itself maps to no project.
			if (projectsFolderPath.Equals(folder.FolderPath, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			if (folder.FolderPath.StartsWith(projectsFolderPath, StringComparison.OrdinalIgnoreCase))
			{
				ProjectNames projectName = await (await _connection()).Cache.ProjectsNames.GetByName(folder.Name);
				if (projectName != null)
				{
					return projectName;
				}

				// For example, with projects path \\S\P and folder \\S\P\A\C\B named B, i is
				// 11-1-5=5, the substring \A\C\ splits to A and C, and the reversal passes C, A,
				// nearest parent first.
				int i = folder.FolderPath.Length - folder.Name.Length - projectsFolderPath.Length;
				var str = folder.FolderPath.Substring(projectsFolderPath.Length, i).Split(new [] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

				return await (await _connection()).Cache.ProjectsNames.GetByName(folder.Name, false, true, Enumerable.Reverse(str).ToArray());
			}
			return null;
		}

		public async Task CreateEmptyProjectFolder(int projectId, string projectName)
		{
			IConnection con = await _connection();
			Folders.FolderWrapper taskFolder = await CreateHierarchyFolder<ProjectNames>(_outlookConnection.Store.RootFolder.Projects, projectId, (id) => con.Cache.ProjectsNames.GetById(id.Value.ToStringId()), (folder, name) => new TaskInProjectsFolder(folder, name),
					createFolderForSelf: true);
		}

		/// <summary>
		/// Walks parent ids upward from the item and collects each entry, then reverses the list so
		/// folders are created root-first, each inside the one before it. A missing parent ends the
		/// walk, but a missing starting item throws. An entry whose parent id repeats its own
		/// throws, and an empty name becomes [None].
		/// </summary>
		protected static async Task<Folders.FolderWrapper> CreateHierarchyFolder<T>(Folders.FolderWrapper rootFolder, int id, Func<int?, Task<T>> getByIdFunc, Func<Folders.FolderWrapper, string, TaskInProjectsFolder> greateFolderFunc, bool createFolderForSelf)
			where T : IHasParent
		{
			T item = await getByIdFunc(id);
			var revParentsList = new List<T>();
			if (createFolderForSelf)
				revParentsList.Add(item);
			while (item.ParentId.IsNotEmptyId())
			{
				string lastParentId = item.ParentId;
				try
				{
					item = await getByIdFunc(item.ParentId.ToId());
				}
				catch (EntityNotFoundException)
				{
					break;
				}
				revParentsList.Add(item);
				if (lastParentId == item.ParentId)
				{
					throw new InvalidOperationException("lastParentId == item.ParentId");
				}
			}
			revParentsList.Reverse();
			Folders.FolderWrapper f = rootFolder;
			foreach (T parent in revParentsList)
			{
				f = greateFolderFunc(f, parent.Name.IsNullOrEmpty() ? "[None]" : parent.Name);
			}
			return f;
		}

		public void Handle(SettingChanged<CalendarSyncSettings> message)
		{
			fillCalendatProjectsCache();
		}

		private void fillCalendatProjectsCache()
		{
			var settings = _settingsProvider.LoadSettings<CalendarSyncSettings>();
			// With sync off the list is cleared.
			if (settings.EnableSync)
			{
				// Null SyncFolders leaves the list null, which turns the My Work exclusion off.
				_calendarProjectsIds = settings.SyncFolders?.Select(x => x.ProjectId).ToList();
			}
			else
			{
				_calendarProjectsIds = null;
			}
		}

		private readonly OutlookConnection _outlookConnection;
		private readonly Func<Task<IConnection>> _connection;
		private readonly ISettingsProvider _settingsProvider;
		private List<int> _calendarProjectsIds;

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
	}
}
