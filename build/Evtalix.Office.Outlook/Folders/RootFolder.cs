/*
 * Wraps the add-in's top-level Outlook folder. Its constructor creates the fixed child folders,
 * marks each one unmovable and registers its name with AddinItemsFilter. Projects, My Work,
 * Calendar and Contacts are created every time, Inbox and Customers only for the EP product, and
 * Queries and My Watched only for the Redmine product, so the other properties stay null. Cleanup
 * first clears views on some children, then deletes every folder TraverseFolder returns except the
 * root itself, and treats each failure as non-critical.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Properties;
using static Evtalix.Office.Outlook.Suppressor;
using Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Folders
{
	public class RootFolder : FolderWrapper
	{
		public RootFolder(FolderWrapper folder)
			: base(null, folder)
		{
			Projects = new ProjectsFolder(this);
			Projects.Unmovable();
			AddinItemsFilter.ManagedFolderNames.Add(FolderNames.ProjectFolderName);

			MyWork = new MyWorkFolder(this);
			MyWork.Unmovable();
			AddinItemsFilter.ManagedFolderNames.Add(FolderNames.MyWorkFolderName);

			Calendar = new CalendarFolder(this);
			Calendar.Unmovable();
			AddinItemsFilter.ManagedFolderNames.Add(FolderNames.CalendarFolderName);

			Contacts = new ContactsFolder(this);
			Contacts.Unmovable();
			AddinItemsFilter.ManagedFolderNames.Add(FolderNames.ContactsFolderName);

			if (ProductInfo.Current.IsEp)
			{
				Inbox = new InboxFolder(this);
				Inbox.Unmovable();
				AddinItemsFilter.ManagedFolderNames.Add(FolderNames.InboxFolderName);

				Customers = new CustomersFolder(this);
				Customers.Unmovable();
				AddinItemsFilter.ManagedFolderNames.Add(FolderNames.CustomersFolderName);
			}

			if (ProductInfo.Current.IsRedmine)
			{
				Queries = new QueriesFolder(this);
				Queries.Unmovable();
				AddinItemsFilter.ManagedFolderNames.Add(FolderNames.QueriesFolderName);

				MyWatched = new MyWatchedFolder(this);
				MyWatched.Unmovable();
				AddinItemsFilter.ManagedFolderNames.Add(FolderNames.MyWatchedFolderName);
			}

			// The icon is set through the background dispatcher, so the constructor returns
			// without waiting for it.
			_logger.DoInBackgroundApplicationDispatcher(SetCustomIcon);
		}

		public void CheckFolderOrders()
		{
		}

		private static void SetFolderSortOrder(IFolder folder, int order)
		{
			OlApplicationWrapper.Instance.SetFolderSortOrder(folder, order);
		}

		public InboxFolder Inbox { get; private set; }
		public ProjectsFolder Projects { get; private set; }
		public ContactsFolder Contacts { get; private set; }
		public CustomersFolder Customers { get; private set; }
		public CalendarFolder Calendar { get; private set; }
		public MyWorkFolder MyWork { get; private set; }
		public MyWatchedFolder MyWatched { get; private set; }
		public QueriesFolder Queries { get; private set; }

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public override OlItemType DefaultItemType
		{
			// The root never holds items, so any attempt to create an item here fails at once.
			get { throw new InvalidOperationException("Attempt to create item in root folder"); }
		}

		public override IEnumerable<IFolder> TraverseFolder()
		{
			try
			{
				return OlApplicationWrapper.Instance.GetChildFolders(this);
			}
			catch (COMException e)
			{
				// When the child lookup fails, only the root itself is returned, and Cleanup then
				// skips it, so nothing is deleted.
				_logger.Trace("Probably traversing deleted folder", e);
				return new RootFolder[] { this };
			}
		}

		public override void Cleanup()
		{
			_logger.DoAndHandleAsNonCriticalException(() =>
			{
				// The null checks are needed because MyWatched and Queries exist only for Redmine.
				MyWatched?.ClearViews();
				MyWork?.ClearViews();
				Projects?.ClearViews();
				Queries?.ClearViews();
			});
			// This is a separate guarded call, so a failure while clearing views does not stop the
			// folder deletions.
			_logger.DoAndHandleAsNonCriticalException(() =>
			{
				foreach (IFolder folder in TraverseFolder())
				{
					if (EntryID == folder.EntryID)
					{
						continue; //this
					}
					try
					{
						// Protection is suppressed only for this folder and only until the delete
						// returns. A COMException for one folder is swallowed, so the loop goes on
						// with the rest.
						using (FolderProtection.SuppressFor(folder.EntryID))
						{
							OlApplicationWrapper.Instance.DeleteFolder(folder.EntryID, folder.StoreID);
							_logger.Info("Deleted root folder " + folder.Name);
						}
					}
					catch (COMException)
					{
					}
				}
			});
		}

		protected override System.Drawing.Bitmap GetFolderIconBitmap()
			=> OlResx.project_foldericon_32x32;
	}
}
