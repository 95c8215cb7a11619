/*
 * Wraps Outlook's default Inbox as a managed folder whose new items default to post items. When
 * the folder is created, it adds a shared table view named "EP Messages" copied from the
 * "Messages" view, with columns for task, project, creator and post date. A folder that already
 * has that view is left alone. Sorting by post date is skipped on Outlook versions at or above a
 * fixed revision, and a sorting failure is only logged, so the view is still saved and applied.
 */
using System;
using System.Linq;
using Evtalix.Framework;
using Evtalix.Office.Outlook.Properties;
using Microsoft.Office.Interop.Outlook;
using NLog;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;

namespace Evtalix.Office.Outlook.Folders
{
	public class InboxFolder : AutoCreatedFolderWrapper
	{
		public InboxFolder(RootFolder root)
			: base(root, FolderNames.InboxFolderName, OlDefaultFolders.olFolderInbox)
		{
		}

		protected override void OnFolderCreated()
		{
			SetupView(this);
			base.OnFolderCreated();
		}

		private static void SetupView(FolderWrapper toFolder)
		{
			toFolder.DoFolder(folder =>
			{
				// Returning here means repeated creation callbacks never add a second copy of the
				// view.
				if (folder.Views["EP Messages"] != null)
				{
					return;
				}

				//base view from "Messages"
				TableView sourceView = folder.Views["Messages"] as TableView;
				if (sourceView == null)
				{
					_logger.Debug("Can't find 'Messages' view to copy settings from");
					// With no table view in the folder at all, First throws and no view is built.
					sourceView = folder.Views.OfType<TableView>().First();
				}
				TableView tableView = (TableView)folder.Views.Add("EP Messages", OlViewType.olTableView, OlViewSaveOption.olViewSaveOptionThisFolderEveryone);
				// Copying the XML and saving first means every later edit starts from the source
				// view's layout.
				tableView.XML = sourceView.XML;
				tableView.Save();

				//properties
				tableView.ShowNewItemRow = false;
				// Outlook collections are 1-based. After the sixth column is removed, the old
				// seventh column moves to 6, Task pushes it to 7 and Project pushes it to 8, so it
				// ends up between Project and Creator at 9.
				tableView.ViewFields.Remove(6);

				TasksFolderBase.InsertColumn(folder, tableView, PropertyTaskName, OlUserPropertyType.olText, 6).ColumnFormat.Width = 9; //Task
				TasksFolderBase.InsertColumn(folder, tableView, PropertyProjectName, OlUserPropertyType.olText, 7).ColumnFormat.Width = 8; //Project
				TasksFolderBase.InsertColumn(folder, tableView, PropertyCreator, OlUserPropertyType.olText, 9).ColumnFormat.Width = 8; //Creator
				TasksFolderBase.InsertColumn(folder, tableView, PropertyPostDate, OlUserPropertyType.olDateTime, 10).ColumnFormat.Width = 5; //Date

				// Each removal reads the current Count, so these three calls drop the last three
				// columns one after another.
				tableView.ViewFields.Remove(tableView.ViewFields.Count);
				tableView.ViewFields.Remove(tableView.ViewFields.Count);
				tableView.ViewFields.Remove(tableView.ViewFields.Count);
				// Position 5 is removed only after the inserts, so the positions 6 to 10 used
				// above refer to the layout before this shift.
				tableView.ViewFields.Remove(5); //User-defined Field 1

				//sorting
				try
				{
					SetSortFields(tableView);
				}
				catch (System.Exception e)
				{
					_logger.Warn(e, "An error while SetSortFields for " + folder.Name);
				}
				// Clears any filter carried over from the copied XML, so the view shows every
				// item.
				tableView.Filter = string.Empty;
				tableView.Save();
				tableView.Apply();
			});
		}

		private static void SetSortFields(TableView tableView)
		{
			// Revision is the fourth dot-separated part and is -1 when the string has only three
			// parts, so such versions keep sorting. A version string that fails to parse throws
			// into the caller's catch.
			Version sdkOffice2010Version = new Version(tableView.Application.Version);
			bool isOffice2010Crashed = sdkOffice2010Version.Revision >= 7466; //found third Revision -> office crashes on SortFields
			if (isOffice2010Crashed)
			{
				_logger.Warn(string.Format("View SetSortFields() disabled: detected office version that crashed on SortFields. Version {0}", sdkOffice2010Version));
				return;
			}
			//sorting
			tableView.SortFields.RemoveAll();
			// The second argument sorts descending, putting the newest post date first.
			tableView.SortFields.Add(PropertyPostDate, true);
		}

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// These resource strings serve as user-property names for the view's columns.
		/// </summary>
		public static readonly string PropertyTaskID = OlResx.AddinConstants_InboxFolder_TaskId;
		public static readonly string PropertyTaskName = OlResx.AddinConstants_InboxFolder_Task;
		public static readonly string PropertyProjectName = OlResx.AddinConstants_InboxFolder_Project;
		public static readonly string PropertyProjectId = OlResx.AddinConstants_InboxFolder_ProjectId;
		public static readonly string PropertyPostDate = OlResx.AddinConstants_InboxFolder_PostDate;
		public static readonly string PropertyCreator = OlResx.AddinConstants_InboxFolder_Creator;

		public override OlItemType DefaultItemType => OlItemType.olPostItem;
	}
}
