/*
 * Decides whether an Outlook COM object is an add-in item by matching its message class against
 * prefixes from ProductInfo.Current. A saved task must also sit in a folder whose path contains a
 * backslash plus one of the names in the shared static ManagedFolderNames, so an empty list
 * rejects every saved task. Caught exceptions are logged and turned into false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Outlook;
using NLog;
using AppointmentItem = Microsoft.Office.Interop.Outlook.AppointmentItem;
using TaskItem = Microsoft.Office.Interop.Outlook.TaskItem;

namespace Evtalix.Office.Common
{
	public class AddinItemsFilter
	{
		public static List<string> ManagedFolderNames { get; } = new List<string>();
		
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public static bool IsValidItem(object item)
		{
			try
			{
				return item is TaskItem taskItem
				       && taskItem.MessageClass.StartsWith(ProductInfo.Current.TaskMessageClass)
				       && (string.IsNullOrEmpty(taskItem.EntryID) || IsManagedByAddinItemFolder(item));
			}
			catch (System.Exception ex)
			{
				_logger.Error(ex,"Exception while trying to validate item");
				return false;
			}
		}
		
		public static bool IsValidTaskCalendarEventAdapterItem(object item)
		{
			try
			{
				return item is AppointmentItem taskItem
				       && taskItem.MessageClass.StartsWith(ProductInfo.Current.TaskCalendarEventMessageClass);
			}
			catch (COMException ex)
			{
				_logger.Warn("Exception while trying to validate item", ex);
				return false;
			}
		}

		public static bool IsManagedByAddinItemFolder(object item)
		{
			try
			{
				var folderPath = string.Empty;
				MAPIFolder itemFolder = null;
				MAPIFolder itemParentFolder = null;

				try
				{
					// Parent is read late-bound so that any item type works; a parent that is not
					// a folder becomes null through the as cast.
					itemFolder = ((dynamic)item).Parent as MAPIFolder;
					folderPath = itemFolder?.FolderPath;

					// If the direct parent gives no path, the grandparent's folder path is tried
					// instead.
					if (folderPath.IsNullOrEmpty() && ((dynamic)item).Parent != null)
					{
						itemParentFolder = ((dynamic)item).Parent.Parent;
						folderPath = itemParentFolder?.FolderPath;
					}
				}
				catch (RuntimeBinderException ex)
				{
					_logger.Warn(ex, "Exception while trying to detect item parent");
					return false;
				}
				catch (TargetInvocationException ex)
				{
					_logger.Warn(ex, "Exception while trying to detect item parent");
					return false;
				}
				catch (COMException ex)
				{
					_logger.Warn(ex, "Exception while trying to detect item parent");
					return false;
				}
				finally
				{
					// Only the folder references obtained here are released; the item itself stays
					// owned by the caller.
					if (itemParentFolder != null && Marshal.IsComObject(itemParentFolder)) Marshal.ReleaseComObject(itemParentFolder);
					if (itemFolder != null && Marshal.IsComObject(itemFolder)) Marshal.ReleaseComObject(itemFolder);
				}
				
				folderPath = folderPath ?? string.Empty;
				// This is a plain substring test: the name "Tasks" matches both
				// \\Mailbox\Tasks\Sub and \\Mailbox\TasksOld.
				return ManagedFolderNames.FirstOrDefault(x => folderPath.Contains("\\" + x))
					.IsNotNullOrEmpty();
			}
			catch (COMException ex)
			{
				_logger.Error(ex, "Exception while trying to validate item");
				return false;
			}
		}
	}
}
