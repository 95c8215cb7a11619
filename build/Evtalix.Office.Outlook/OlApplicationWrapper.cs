/*
 * Wraps a running Outlook Application behind one object: folder search, creation and property
 * edits, item lookup and deletion, explorer and navigation queries, and the relay of Outlook
 * events as typed wrapper events. Folder work goes through DoInFolder, which either uses a
 * wrapper's live MAPIFolder or reopens the folder by EntryID and StoreID and releases it
 * afterwards. Folder creation, web-view edits, deletions and account lookup go through
 * DoRedemption, which builds a Redemption session either attached to Outlook's own MAPI session or
 * logged on with the current profile. Short-lived COM objects are wrapped with WithComCleanup in
 * using blocks so they are released when the block ends. Event handlers wrap the Outlook object,
 * raise any synchronous event, then hand the rest to idleRun, which starts a thread-pool task and
 * does not wait for it.
 */
using Evtalix.Framework;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Evtalix.Resrces;
using Evtalix.TimeTracker.Addin;
using Microsoft.Office.Interop.Outlook;
using Redemption;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Office.Tools;
using NLog;
using Exception = System.Exception;
using ExchangeUser = Microsoft.Office.Interop.Outlook.ExchangeUser;

namespace Evtalix.Office.Outlook
{
	/// <summary>
	/// Обертка для Outlook.Application.
	/// Обеспечивает единообразие подписки и отписки от глобальных событий аутлука (новое письмо, переход по папке и т.п.)
	/// Общение с контекстом Application происходит только через этот класс и его методы.
	/// </summary>
	public partial class OlApplicationWrapper
	{
		/// <summary>
		/// Calls are compiled away unless DEBUG is defined; otherwise the calling thread blocks for
		/// 7 seconds between two log lines that carry the caller's name.
		/// </summary>
		[Conditional("DEBUG")]
		public static void brk([CallerMemberName] string callerName = null)
		{
			_logger.Debug($"{callerName}:--> sleeping for 7 sec...");
			System.Threading.Thread.Sleep(7 * 1000);
			_logger.Debug($"{callerName}:<-- unfreeze");
		}

		private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// DoRedemption in logon mode reads the profile name through this static instance, not
		/// through the object it is called on.
		/// </summary>
		public static OlApplicationWrapper Instance { get; private set; }

		private readonly IList<ItemsEvents_Event> _listenEvents;


		/// <summary>
		/// Quivalent System.Threading.Tasks.Task.Factory.StartNew() но для outlook интеропа
		/// </summary>
		private void idleRun(Action action, [CallerMemberName] string callerName = null)
		{
			// The task is not awaited or observed, so any exception thrown by action stays inside
			// the task; the event relays below wrap their actions in the logger's exception
			// handlers for this reason.
			Task.Factory.StartNew(() =>
			{
				_logger.Trace($"{callerName}:>>> invoke");
				action();
			});
		}

		[Obsolete("< 2010")]
		public virtual event EventHandler<FolderWrapper> FolderContextMenuDisplay = (b, c) => { };

		[Obsolete("< 2010")]
		public virtual event EventHandler<string> StoreContextMenuDisplay = (b, c) => { };

		[Obsolete("< 2010")]
		public virtual event EventHandler<SelectionWrapper> ItemContextMenuDisplay = (b, c) => { };

		/// <summary>
		/// Each event starts with an empty handler, so raising it works even when nobody has
		/// subscribed.
		/// </summary>
		public virtual event EventHandler<InspectorWrapper> NewInspector = (b, c) => { };

		public virtual event EventHandler<ExplorerWrapper> NewExplorerAsync = (b, c) => { };

		public virtual event EventHandler<ExplorerWrapper> NewExplorer = (b, c) => { };

		public virtual event EventHandler<Tuple<ExplorerWrapper, SelectionWrapper>> ItemSelected = (b, c) => { };

		public virtual event EventHandler ExplorerClosedAsync = (b, c) => { };

		public virtual event EventHandler ExplorerClosed = (b, c) => { };

		public virtual event EventHandler<CancelMoveEventArgs<object, FolderWrapper, FolderWrapper>> BeforeAddinItemMove =
			(b, c) => { };

		public virtual event EventHandler<CancelMoveEventArgs<object, FolderWrapper, FolderWrapper>>
			BeforeAddinItemDelete = (b, c) => { };

		public virtual event EventHandler<IEnumerable<MailItemWrapper>> NewMailsAsync = (b, c) => { };

		public virtual event EventHandler<MailItemWrapper> ItemSend = (b, c) => { };

		public virtual event EventHandler<MailItemWrapper> ItemSendAsync = (b, c) => { };

		public OlApplicationWrapper()
		{
		}

		public Application Application { get; private set; }

		/// <summary>
		/// Полный номер версии Outlook
		/// </summary>
		public virtual string Version { get; private set; }

		/// <summary>
		/// Описательное имя продукта
		/// </summary>
		protected virtual string ProductCode { get; private set; }

		public event EventHandler<EventArgs<FolderWrapper>> FolderSwitchAsync =
			(b, c) => { };

		public virtual AccountInfo GetDefaultAccountInfo()
		{
			// Account data comes from the store that holds the default Inbox; a missing account or
			// user gives empty strings, and a null result gives a default AccountInfo. Exceptions
			// are rethrown by DoRedemption.
			return DoRedemption(serssion =>
			{
				var account = serssion.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Store.StoreAccount;
				return new AccountInfo
				{
					Email = account?.CurrentUser?.SMTPAddress ?? string.Empty,
					Name = account?.CurrentUser?.Name ?? string.Empty
				};
			}) ?? new AccountInfo();
		}

		protected Inspectors Inspectors { get; set; }

		/// <summary>
		/// Это взять сессию
		/// </summary>
		public virtual NameSpace NameSpace { get { return Application.Session; } }

		public virtual Explorers Explorers { get; set; }

		public virtual CustomTaskPaneCollection CustomTaskPanes { get; set; }

		private readonly List<ExplorerEvents_10_Event> explorerEvents = new List<ExplorerEvents_10_Event>();

		public virtual void CheckIfTypeLibsRegistered()
		{
			// The session probe runs on a thread-pool task and gets one second. If the task has
			// faulted by then, its inner exception is rethrown; if it is still running or has
			// succeeded, the method returns normally.
			var session = Task.Run(() => Application.Session.Class == OlObjectClass.olNamespace);
			System.Threading.Thread.Sleep(1000);
			session.Exception?.Handle(e => { throw e;});
		}

		public virtual void DisplayItemByID(string entryId)
		{
			// GetItemFromID returns a plain object, so Display is called through dynamic; both the
			// namespace and the item are released when the using blocks end.
			using (var ns = Application.GetNamespace("MAPI").WithComCleanup())
			using (var item = ns.Resource.GetItemFromID(entryId).WithComCleanupForObject())
			{
				((dynamic) item.Resource).Display();
			}
		}

		public virtual MailItem CreateMailItem()
		{
			return (MailItem) Application.CreateItem(OlItemType.olMailItem);
		}

		public virtual Explorer GetActiveExplorer()
		{
			return Application.ActiveExplorer();
		}

		public virtual MailItem TryGetActiveInlineResponse()
		{
			using (var explorer = Application.ActiveExplorer().WithComCleanup())
			{
				// ActiveInlineResponse is read by name through late binding. The result is null
				// when there is no active explorer or when the value is not a MailItem.
				return explorer.Resource?.GetType().InvokeMember("ActiveInlineResponse",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, explorer.Resource,
					null) as MailItem;
			}
		}

		public Bitmap GetImageMso(string imageMso)
		{
			return GetImageMsoAsIPictureDisp(Application, imageMso).ToImage();
		}

		public static stdole.IPictureDisp GetImageMsoAsIPictureDisp(Application application, string imageMso)
		{
			using (var explorer = application.ActiveExplorer().WithComCleanup())
			using (var commandBars = explorer.Resource.CommandBars.WithComCleanup())
			{
				// Always asks for a 32 by 32 image from the active explorer's command bars; both
				// COM objects are released after the call.
				return commandBars.Resource.GetImageMso(imageMso, 32, 32);
			}
		}

		public virtual SelectionWrapper GetActiveExplorerSelection()
		{
			using (var explorer = Application.ActiveExplorer().WithComCleanup())
			{
				try
				{
					// Any exception while reading the selection makes the method return null
					// instead of throwing.
					return explorer.Resource.Selection.Wrap();
				}
				catch
				{
					return null;
				}
			}
		}

		public virtual FolderWrapper GetActiveExplorerCurrentFolder()
		{
			using (var explorer = Application.ActiveExplorer().WithComCleanup())
			{
				return explorer.Resource.CurrentFolder.Wrap();
			}
		}

		/// <summary>
		/// Getting list of opened email windows
		/// </summary>
		/// <returns>open email InspectorWrapper</returns>
		public virtual List<InspectorWrapper> GetInspectors()
		{
			// Gives one wrapper for each open inspector window, in the order of the Inspectors
			// collection.
			return Application.Inspectors
				.Cast<Inspector>()
				.Select(i => i.Wrap())
				.ToList();
		}

		/// <summary>
		/// Перейти к указанному модулю (почта, календарь и т.д.)
		/// </summary>
		public virtual void NavigateTo(OlNavigationModuleType moduleType)
		{
			try
			{
				using (var myComObject = Application.ActiveExplorer().WithComCleanup())
				using (var navigationPane = myComObject.Resource.NavigationPane.WithComCleanup())
					navigationPane.Resource.CurrentModule = navigationPane.Resource.Modules.GetNavigationModule(moduleType);
			}
			catch (COMException e) when (e.ErrorCode == unchecked((int) 0xCA404005))
			{
				_logger.Warn(e, "An error navigating to solution module");
			}
		}

		public virtual OlNavigationModuleType GetCurrentNavigationModule()
		{
			try
			{
				using (var myComObject = Application.ActiveExplorer().WithComCleanup())
				using (var navigationPane = myComObject.Resource.NavigationPane.WithComCleanup())
				{
					return navigationPane.Resource.CurrentModule.NavigationModuleType;
				}
			}
			catch (COMException e) when (e.ErrorCode == unchecked((int) 0xCA404005))
			{
				_logger.Warn(e, "An error navigating to solution module");
			}

			// Reached only after the filtered COM error, so callers get the mail module as a
			// fallback value.
			return OlNavigationModuleType.olModuleMail;
		}

		public virtual void SelectFolder(IFolder toFolder)
		{
			using (var explorer = Application.ActiveExplorer().WithComCleanup())
			{
				// DoInFolder resolves the IFolder to a MAPIFolder, and the explorer is released
				// only after the folder has been selected.
				DoInFolder(toFolder, folder => { explorer.Resource.SelectFolder(folder); });
			}
		}

		public IEnumerable<T> Restrict<T>(IFolder toFolder, string filter)
		{
			var result = new List<T>();
			// Items.Restrict applies the filter, then OfType keeps only items of type T and drops
			// the others without error; the list stays empty if the action never runs.
			DoInFolder(toFolder, folder => { result = folder.Items.Restrict(filter).OfType<T>().ToList(); });
			return result;
		}

		#region Folders

		public enum FolderType
		{
			Calendar
		}

		/// <summary>
		/// Returns every folder whose default item type is appointment, searching all stores
		/// recursively with a progress dialog shown over the active explorer.
		/// </summary>
		public virtual IList<IFolder> GetFolders(FolderType type, bool excludeStore)
		{
			var folders = new List<IFolder>();

			_logger.DoWithTiming(() =>
			{
				ExecuteWithProgressDialogForActiveExplorer(() =>
				{
					// Outlook's Stores collection is indexed from 1, and Count is read again on
					// each pass.
					for (var iStore = 1; iStore <= NameSpace.Stores.Count; iStore++)
					{
						// The index is copied so the warning below logs the store number being
						// scanned.
						var iStore1 = iStore;
						try
						{
							var store = NameSpace.Stores[iStore1];
							// With excludeStore, the store whose display name equals the product's
							// store name is skipped.
							if (excludeStore && store.DisplayName == ProductInfo.Current.StoreDisplayName) continue;

							var root = store.GetRootFolder();
							folders.AddRange(TraverseFolder(root.Wrap()).Where(x => x.DefaultItemType == OlItemType.olAppointmentItem)
								.ToList());
						}
						catch (Exception e)
						{
							// A failure in one store is logged and that store is skipped; folders
							// already collected from earlier stores are kept.
							_logger.Warn(e, $"Exception while scanning folders in store #{iStore1}, store skipped.");
						}
					}
					return Task.FromResult(true);
				}, _logger, nameof(GetFolders));
			}, nameof(GetFolders));

			return folders;
		}

		public virtual IFolder GetFolderByEntryID(string entryId, string storeId = null)
		{
			// Without a store id, the one-argument lookup is used; otherwise the store id narrows
			// the search.
			return new FolderWrapper(storeId.IsNullOrEmpty()
				? NameSpace.GetFolderFromID(entryId)
				: NameSpace.GetFolderFromID(entryId, storeId));
		}


		public virtual IFolder GetFolderByName(IFolder parentFolder, string name)
		{
			IFolder result = null;
			DoInFolder(parentFolder, folder =>
			{
				try
				{
					// COM errors from the indexer are swallowed without a log and leave result
					// null; other exceptions are logged and also give null.
					result = folder.Folders[name]?.Wrap();
				}
				catch (COMException)
				{
				}
				catch (Exception e)
				{
					_logger.Error(e, $"An error while get a folder by name '{name}'");
				}
			});

			return result;
		}

		public virtual IFolder CreateFolderByName(IFolder parentFolder, string name, object olDefaultFolders,
			string webViewURL)
		{
			string createdFolderId = null;
			DoInFolder(parentFolder, mapiFolder =>
			{
				DoRedemption(session =>
				{
					// The parent is reopened as a Redemption folder from the Outlook folder's
					// EntryID and StoreID, and the child is added there.
					var rdoParentFolder = session.GetFolderFromID(mapiFolder.EntryID, mapiFolder.StoreID);
					var folder = rdoParentFolder.Folders.Add(name, olDefaultFolders);
					// A web view is set and turned on only when a URL is given; the folder is
					// saved either way.
					if (!webViewURL.IsNullOrEmpty())
					{
						folder.WebViewURL = webViewURL;
						folder.WebViewOn = true;
					}
					folder.Save();

					var sessionFolderId = folder.EntryID;
					createdFolderId = sessionFolderId;
				});
			});

			// The new folder is reopened through Outlook's namespace using its EntryID and the
			// parent's StoreID, so the caller gets an Outlook-backed wrapper.
			return GetFolderByEntryID(createdFolderId, parentFolder.StoreID);
		}

		public void UpdateFolderWebView(IFolder folder, string webViewURL)
		{
			DoRedemption(session =>
			{
				try
				{
					var redemptionFolder = session.GetFolderFromID(folder.EntryID, folder.StoreID);
					// An empty URL clears the web view and turns it off. A different URL replaces
					// it and turns it on. An equal URL leaves it as is, but the folder is still
					// saved.
					if (webViewURL.IsNullOrEmpty())
					{
						redemptionFolder.WebViewURL = "";
						redemptionFolder.WebViewOn = false;
					}
					else
					{
						if (redemptionFolder.WebViewURL != webViewURL)
						{
							redemptionFolder.WebViewURL = webViewURL;
							redemptionFolder.WebViewOn = true;
						}
					}

					redemptionFolder.Save();
				}
				catch (Exception e)
				{
					// Errors inside the session work are logged, not thrown; a failure to create
					// the session itself is still rethrown by DoRedemption.
					_logger.Error(e, $"An error while update folder web view '{folder.Name}'");
				}
			});
		}

		public void SetCustomIcon(IFolder folder, stdole.StdPicture stdPicture)
		{
			try
			{
				// The folder is reopened by its ids, and any error is logged rather than thrown.
				NameSpace.GetFolderFromID(folder.EntryID, folder.StoreID).SetCustomIcon(stdPicture);
			}
			catch (Exception e)
			{
				_logger.Error(e, $"An error while SetCustomIcon folder '{folder.Name}'");
			}
		}

		public virtual MAPIFolder GetFolder(IFolder folder)
		{
			// The returned MAPIFolder is not wrapped for cleanup, so the caller owns its release.
			return NameSpace.GetFolderFromID(folder.EntryID, folder.StoreID);
		}

		public virtual void SetFolderProperties(IFolder folder, Dictionary<string, object> properties)
		{
			DoInFolder(folder, mapiFolder =>
			{
				var propAccessor = mapiFolder.PropertyAccessor;
				try
				{
					foreach (var prop in properties)
					{
						try
						{
							// Only keys already defined as user-defined properties on the folder
							// are written; unknown keys are skipped without a log.
							var userProperty = mapiFolder.UserDefinedProperties.Find(prop.Key);
							if (userProperty == null) continue;

							propAccessor.SetProperty(prop.Key, prop.Value);
						}
						catch (COMException e)
						{
							// Each failing property is logged on its own, so the remaining
							// properties are still written.
							_logger.Error(e, $"An error while do set property '{prop.Key}' a value '{prop.Value}'");
						}
					}
				}
				finally
				{
					// The accessor is released even if the loop throws.
					propAccessor.ReleaseComObject();
				}
			});
		}

		public virtual void AddFolderProperty(IFolder folder, string name, OlUserPropertyType type)
		{
			// The stored property name is the encoded form, so lookups and adds below use the
			// encoded name, not the raw one.
			var _name = name.EncodePropertyName();

			DoInFolder(folder, mapiFolder =>
			{
				using (var property = mapiFolder.UserDefinedProperties.Find(_name).WithComCleanup())
				{
					// Adds the property only when it is missing, so a second call with the same
					// name does nothing.
					if (property.Resource == null)
					{
						try
						{
							using (mapiFolder.UserDefinedProperties.Add(_name, type).WithComCleanup())
							{
								// After the add, the wrapper's cached list of user-defined
								// property names is rebuilt from the folder.
								folder.UserDefinedProperties = mapiFolder.UserDefinedProperties.Cast<UserDefinedProperty>()
									.Select(x => x.Name).ToList();
							}
						}
						catch (COMException e)
						{
							_logger.Error(e, $"An error while do add property '{_name}' a type '{type.ToString("G")}'");
						}
					}
				}
			});
		}

		/// <summary>
		/// Has two paths. A wrapper that carries a live MAPIFolder is used directly and not
		/// released, because the wrapper owns it. Otherwise the folder is reopened by EntryID and
		/// StoreID and released after the action. A COMException on the first path, including one
		/// thrown by the action itself, is logged and the action runs again on the reopened folder.
		/// On the second path a COMException is logged and rethrown. Non-COM exceptions pass
		/// through on both paths.
		/// </summary>
		public void DoInFolder(IFolder folder, Action<MAPIFolder> action)
		{
			try
			{
				if (folder is IMAPIFolder)
				{
					var result = (IMAPIFolder) folder;
					if (result?.MAPIFolder != null)
					{
						action(result.MAPIFolder);
						return;
					}
				}
			}
			catch (COMException e)
			{
				_logger.Warn(e, "An error while do something with IMAPIFolder: " + folder.Name);
			}

			try
			{
				using (var mapiFolder = NameSpace.GetFolderFromID(folder.EntryID, folder.StoreID).WithComCleanup())
				{
					action(mapiFolder.Resource);
				}
			}
			catch (COMException e)
			{
				_logger.Warn(e, "An error while do something with IFolder " + folder.Name);
				throw;
			}
		}

		/// <summary>
		/// This is a lazy iterator, so nothing runs until it is enumerated. A COM failure while
		/// resolving the folder ends the sequence with no items.
		/// </summary>
		public IEnumerable<IFolder> GetChildFolders(IFolder folder)
		{
			Microsoft.Office.Interop.Outlook.Folders folders = null;
			try
			{
				DoInFolder(folder, mapiFolder => { folders = mapiFolder.Folders; });
			}
			catch (COMException)
			{
				yield break;
			}

			foreach (var result in folders.Cast<MAPIFolder>().Select(x => new FolderWrapper(x)))
			{
				yield return result;
			}
		}

		public IList<T> GetFolderItems<T>(IFolder toFolder)
		{
			IList<T> result = new List<T>();
			// Works like Restrict but without a filter; items that are not of type T are dropped.
			DoInFolder(toFolder, folder => { result = folder.Items.OfType<T>().ToList(); });
			return result;
		}

		public string GetVersionOfStore(IFolder folder, string storageName, string versionPropertyName)
		{
			// Stays "error" when the storage item is empty (Size 0) or does not have the version
			// property.
			var version = "error";

			try
			{
				DoInFolder(folder, mapiFolder =>
				{
					// The storage item is looked up by its subject, storageName.
					using (var storageItem = (mapiFolder.GetStorage(storageName, OlStorageIdentifierType.olIdentifyBySubject))
						.WithComCleanup())
					{
						if (storageItem.Resource.Size == 0) return;

						var versionProperty = storageItem.Resource.UserProperties.Find(versionPropertyName);
						if (versionProperty == null) return;

						version = versionProperty.Value;
					}
				});
			}
			catch (Exception e)
			{
				// Failures are reported to telemetry as non-critical, logged, and then rethrown.
				EvtalixApplication.Telemetry.TrackAsNonCriticalException(e, "GetVersionOfStore()");
				_logger.Warn(e, $"An error while get version from folder '{folder.Name}' in store {storageName} ");
				throw;
			}

			return version;
		}

		public void SetVersionOfStore(IFolder folder, string storageName, string version, string versionPropertyName)
		{
			DoInFolder(folder, mapiFolder =>
			{
				using (var storageItem = mapiFolder.GetStorage(storageName, OlStorageIdentifierType.olIdentifyBySubject)
					.WithComCleanup())
				{
					try
					{
						UserProperty userProperty = null;

						// The property is searched for only on a non-empty storage item; on an
						// empty item, or when the search finds nothing, a text property is added.
						if (storageItem.Resource.Size != 0)
						{
							userProperty = storageItem.Resource.UserProperties.Find(versionPropertyName);
						}

						if (storageItem.Resource.Size == 0 || userProperty == null)
						{
							userProperty = storageItem.Resource.UserProperties.Add(versionPropertyName, OlUserPropertyType.olText);
						}

						using (userProperty.WithComCleanup())
						{
							userProperty.Value = version;
							// Saving persists both the property value and the storage item. Errors
							// are reported to telemetry as critical and logged but not rethrown.
							storageItem.Resource.Save();
						}
					}
					catch (Exception e)
					{
						EvtalixApplication.Telemetry.TrackAsCriticalException(e, "SetVersionOfStore()");
						_logger.Warn(e, "SetVersionOfStore()");
					}
				}
			});
		}

		public void SetFolderSortOrder(IFolder folder, int order)
		{
			DoInFolder(folder, mapiFolder =>
			{
				PropertyAccessor accessor = null;

				try
				{
					accessor = mapiFolder.PropertyAccessor;
					// Reads a binary property from the folder and copies it unchanged into a
					// second property before the sort key is written.
					var entryId = (byte[]) accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0E090102");
					accessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x30210102", entryId);

					// ToString("00") pads to at least two digits, so order 3 gives "03FF", which
					// StringToBinary turns into the two bytes 0x03 0xFF.
					var sortOrder = order.ToString("00") + "FF";

					var byteSortOrder = (byte[]) accessor.StringToBinary(sortOrder);
					accessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x30200102", byteSortOrder);

					// The two trace lines read back the written properties as strings so the
					// stored values can be checked.
					_logger.Trace($"{folder.Name} --> {accessor.BinaryToString(accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x30210102"))}");
					_logger.Trace($"{folder.Name} --> {accessor.BinaryToString(accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x30200102"))}");
				}
				finally
				{
					accessor.ReleaseComObject();
				}
			});
		}

		public object CreateItem(IFolder folder, string messageClass)
		{
			object result = null;

			try
			{
				DoInFolder(folder, mapiFolder =>
				{
					// The message class is passed to Items.Add and, when not blank, also set on
					// the item. The item is returned without being saved.
					var item = mapiFolder.Items.Add(messageClass);
					if (!string.IsNullOrWhiteSpace(messageClass)) item.MessageClass = messageClass;

					result = item;
				});
			}
			catch (Exception e)
			{
				// Errors are logged and the method returns null.
				_logger.Error(e, $"An error while create item with message class '{messageClass}' in folder '{folder.Name}'");
			}

			return result;
		}

		private Folder GetFolder(string folderPath)
		{
			Folder pObjFolder = null;

			var sepa = "\\";

			try
			{
				// The path has the form \\Top\Child\Grandchild; for example "\\Mailbox\Inbox\Sub"
				// loses its leading backslashes and splits into Mailbox, Inbox and Sub.
				if (folderPath.StartsWith(@"\\"))
				{
					folderPath = folderPath.Remove(0, 2);
				}

				var folders = folderPath.Split(sepa.ToCharArray());

				// The first segment is looked up among the session's top-level folders, and each
				// later segment among the previous folder's children.
				pObjFolder = Application.Session.Folders[folders[0]] as Folder;

				if (pObjFolder != null)
				{
					for (var i = 1; i <= folders.GetUpperBound(0); i++)
					{
						pObjFolder = pObjFolder.Folders[folders[i]] as Folder;
						if (pObjFolder == null)
						{
							// A missing segment gives null, and so does any exception while
							// walking the path.
							return null;
						}
					}
				}

				return pObjFolder;
			}
			catch
			{
				return null;
			}
		}

		public virtual MAPIFolderEvents_12_Event GetFolderEvents(IFolder folder)
		{
			MAPIFolderEvents_12_Event events = null;
			try
			{
				// The folder itself is cast to the folder event interface; errors are logged and
				// rethrown.
				DoInFolder(folder, mapiFolder => { events = (MAPIFolderEvents_12_Event) mapiFolder; });
				return events;
			}
			catch (Exception e)
			{
				_logger.Error(e, $"An error while GetFolderEvents folder '{folder.Name}'");
				throw;
			}
		}

		/// <summary>
		/// Walks the tree depth-first and lazily, yielding each folder before its children: root A
		/// with child B, which has child C, gives A, B, C.
		/// </summary>
		private IEnumerable<IFolder> TraverseFolder(IFolder root)
		{
			yield return root;
			Microsoft.Office.Interop.Outlook.Folders folders = null;

			// DispatcherUtil.DoEvents is called before reading a folder's children and again
			// before each descendant is yielded.
			DispatcherUtil.DoEvents();

			try
			{
				DoInFolder(root, mapiFolder => { folders = mapiFolder.Folders; });
			}
			catch (COMException)
			{
				// The root has already been yielded, so a failure ends only this subtree; COM
				// errors end it silently and other errors are logged first.
				yield break;
			}
			catch (Exception e)
			{
				_logger.Error(e, "An error while TraverseFolder folder '" + root.Name + "'");
				yield break;
			}

			if (folders != null)
				foreach (var folder in folders.Cast<MAPIFolder>().Select(x => new FolderWrapper(x)))
				{
					foreach (var result in TraverseFolder(folder))
					{
						DispatcherUtil.DoEvents();
						yield return result;
					}
				}
		}

		public IEnumerable<dynamic> GetInFolder(IFolder folder, string filter)
		{
			var result = new List<dynamic>();
			DoInFolder(folder, mapiFolder =>
			{
				// Only the restricted Items collection is released; the items collected from it
				// are returned to the caller unreleased.
				var items = mapiFolder.Items.Restrict(filter);
				try
				{
					foreach (var item in items)
					{
						result.Add(item);
					}
				}
				finally
				{
					items.ReleaseComObject();
				}
			});
			return result;
		}

		public void ExecuteWithProgressDialogForActiveExplorer(Func<Task> action, Logger logger = null, [CallerMemberName] string caller = null)
		{
			// Off the UI thread, the call is marshalled to the WPF dispatcher with a blocking
			// Invoke and re-entered there, so the dialog is always shown from the dispatcher
			// thread.
			if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
			{
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					ExecuteWithProgressDialogForActiveExplorer(action, logger, caller);
				});
				return;
			}

			// The dialog is placed using the active explorer's bounds and window handle.
			var explorer = GetActiveExplorer();
			var explorerLeft = explorer.Left;
			var explorerWidth = explorer.Width;
			var explorerTop = explorer.Top;
			var explorerHeight = explorer.Height;
			var explorerHandle = IntPtr.Zero;
			try
			{
				((IOleWindow)explorer).GetWindow(out explorerHandle);
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Error getting window handle for active explorer.");
			}
			var windowTitle = EpUiResx.TaskView_WaitIndicator_Submitting;
			(logger ?? _logger).ExecuteWithProgressDialog(action, windowTitle, explorerHandle, explorerLeft, explorerWidth, explorerTop, explorerHeight, caller, null);
		}

		#endregion

		public virtual MailItem GetMailByEntryID(string entryId)
		{
			object item = NameSpace.GetItemFromID(entryId);
			var result = item as MailItem;
			// Any item that is not a MailItem, such as an appointment, gives null.
			if (result == null) return null;

			return result;
		}

		public string GetSafeAppointmentBody(AppointmentItem appoitment)
		{
			// The EntryID is read before the try, so it is still available for the error log; an
			// error here reaches the caller.
			var appointmentEntryId = appoitment.EntryID;
			try
			{
				// The body is read through a Redemption safe wrapper around the item. Any error is
				// logged and gives null.
				var safeItem = RedemptionLoader.new_SafeAppointmentItem();
				safeItem.Item = appoitment;
				return safeItem.HTMLBody;
			}
			catch (Exception e)
			{
				_logger.Error(e, $"An error while get HTMLBody for '{appointmentEntryId}'");
			}

			return null;
		}

		public string GetSafeTaskBody(TaskItem task)
		{
			// Follows the same steps as GetSafeAppointmentBody, but for tasks.
			var taskEntryId = task.EntryID;
			try
			{
				var safeItem = RedemptionLoader.new_SafeTaskItem();
				safeItem.Item = task;
				return safeItem.HTMLBody;
			}
			catch (Exception e)
			{
				_logger.Error(e, $"An error while get HTMLBody for '{taskEntryId}'");
			}

			return null;
		}

		private IEnumerable<MailItemWrapper> GetMailItemsByCollection(string entryIDCollection)
		{
			var result = new List<MailItemWrapper>();
			// Expects comma-separated entry IDs. For "A,B" both IDs are looked up; IDs that fail
			// or are not mail items are skipped, and failures are logged.
			var mailsIds = entryIDCollection.Split(',');
			foreach (var entryId in mailsIds)
			{
				try
				{
					var item = GetMailByEntryID(entryId);
					if (item != null)
						result.Add(item.Wrap());
				}
				catch (Exception e)
				{
					_logger.Error(e, "An error while get mail item by entryIDCollection");
				}
			}

			return result;
		}

		/// <summary>
		/// With logon false, the new Redemption session is attached to Outlook's current MAPI
		/// session through MAPIOBJECT, and the Session reference obtained for this is released.
		/// With logon true, it logs on with the current profile if not already logged on, and logs
		/// off in the finally block. Exceptions are logged and rethrown.
		/// </summary>
		public void DoRedemption(Action<RDOSession> doAction, bool logon = false)
		{
			RDOSession session = null;
			try
			{
				session = RedemptionLoader.new_RDOSession();
				if (logon)
				{
					if(!session.LoggedOn)
						session.Logon(Instance.NameSpace.CurrentProfileName, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
				}
				else
				{
					var outlookSession = Application.Session;
					session.MAPIOBJECT = outlookSession.MAPIOBJECT;
					if (Marshal.IsComObject(outlookSession)) Marshal.ReleaseComObject(outlookSession);
				}
				doAction(session);
			}
			catch (Exception e)
			{
				_logger.Error(e, "An error while DoRedemption");
				throw;
			}
			finally
			{
				// Logoff happens only in logon mode; an attached session is left as is.
				if (logon && session != null && session.LoggedOn)
				{
					session.Logoff();
				}
			}
		}

		/// <summary>
		/// Follows the same session rules as the void overload and returns doFunc's result.
		/// </summary>
		public T DoRedemption<T>(Func<RDOSession, T> doFunc, bool logon = false)
		{
			RDOSession session = null;
			try
			{
				session = RedemptionLoader.new_RDOSession();
				if (logon)
				{
					if(!session.LoggedOn)
						session.Logon(Instance.NameSpace.CurrentProfileName, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
				}
				else
				{
					var outlookSession = Application.Session;
					session.MAPIOBJECT = outlookSession.MAPIOBJECT;
					if (Marshal.IsComObject(outlookSession)) Marshal.ReleaseComObject(outlookSession);
				}

				return doFunc(session);
			}
			catch (Exception e)
			{
				_logger.Error(e, "An error while DoRedemption");
				throw;
			}
			finally
			{
				if (logon && session != null && session.LoggedOn)
				{
					session.Logoff();
				}
			}
		}

		public void DeleteEntry(string entryId)
		{
			DoRedemption(session =>
			{
				try
				{
					var mail = session.GetMessageFromID(entryId);
					// The message is opened and deleted with a flag value of 0; errors are logged
					// and not thrown.
					mail.Delete(0);
				}
				catch (Exception e)
				{
					_logger.Error(e, $"An error while delete an item '{entryId}'");
				}
			});
		}

		public void DeleteFolder(string entryId, string storeId = null)
		{
			var hasError = false;
			DoRedemption(session =>
			{
				try
				{
					// The Redemption attempt looks up the folder by entry id only; storeId is used
					// only in the namespace fallback below.
					session.GetFolderFromID(entryId).Delete();
				}
				catch (Exception e)
				{
					hasError = true;
					_logger.Error(e, $"An error while delete an folder '{entryId}'");
				}
			});

			// The fallback runs only when the Redemption delete has failed.
			if (hasError)
			{
				_logger.Debug($"Deleting folder '{entryId}' using NameSpace...");
				try
				{
					var folder = NameSpace.GetFolderFromID(entryId, storeId);
					if (folder == null)
					{
						// A folder that is not found is only logged.
						_logger.Debug($"Folder '{entryId}' not found.");
					}

					folder?.Delete();
					try
					{
						folder?.Delete();
					}
					catch
					{
					}
				}
				catch (Exception e)
				{
					_logger.Error(e, $"An error while delete an folder '{entryId}' using NameSpace");
				}
			}
		}

		public void Quit()
		{
			Application.Quit();
		}

		/// <summary>
		/// This handler and the two context-menu handlers below pass the command bar argument as
		/// the sender and raise their event on a background task, inside critical-exception
		/// handling.
		/// </summary>
		private void OnStoreContextMenuDisplay(Microsoft.Office.Core.CommandBar cb, Store store)
		{
			idleRun(() =>
			{
				_logger.DoAndHandleAsCriticalException(() =>
				{
					StoreContextMenuDisplay?.Invoke(cb, store.StoreID);
				}, "Application.StoreContextMenuDisplay", false, true);
			}, "Application.StoreContextMenuDisplay");
		}

		private void OnFolderContextMenuDisplay(Microsoft.Office.Core.CommandBar cb, MAPIFolder folder)
		{
			idleRun(() =>
			{
				_logger.DoAndHandleAsCriticalException(() =>
				{
					FolderContextMenuDisplay?.Invoke(cb, folder.Wrap());
				}, "Application.FolderContextMenuDisplay", false, true);
			}, "Application.FolderContextMenuDisplay");
		}

		private void OnItemContextMenuDisplay(Microsoft.Office.Core.CommandBar cb, Selection selection)
		{
			idleRun(() =>
			{
				_logger.DoAndHandleAsCriticalException(() =>
				{
					ItemContextMenuDisplay?.Invoke(cb, selection.Wrap());
				}, "Application.ItemContextMenuDisplay", false, true);
			}, "Application.ItemContextMenuDisplay");
		}

		private void OnNewMailEx(string collection)
		{
			idleRun(() =>
			{
				_logger.DoAndHandleAsNonCriticalException(() =>
				{
					// The comma-separated ID list is resolved to mail wrappers on the background
					// task, not in the Outlook callback.
					NewMailsAsync?.Invoke(this, GetMailItemsByCollection(collection));
				}, "Application.NewMails", true);
			}, "Application.NewMailEx");
		}

		/// <summary>
		/// Only MailItems are relayed. cancel is never changed here, so these handlers cannot stop
		/// the send.
		/// </summary>
		private void OnItemSend(object item, ref bool cancel)
		{
			var mailItem = item as MailItem;
			if (mailItem != null)
			{
				var wrap = mailItem.Wrap();
				// ItemSend runs synchronously, before Outlook's callback returns; ItemSendAsync
				// gets the same wrapper later, on a background task.
				_logger.DoAndHandleAsNonCriticalException(() =>
				{
					ItemSend?.Invoke(this, wrap);
				}, "Application.ItemSend", true);
				idleRun(() =>
				{
					_logger.DoAndHandleAsNonCriticalException(() =>
					{
						ItemSendAsync?.Invoke(this, wrap);
					}, "Application.ItemSendAsync", true);
				}, "Application.ItemSend");
			}
		}

		private void OnNewInspector(Inspector inspector)
		{
			var insp = inspector.Wrap();
			_logger.DoAndHandleAsCriticalException(() =>
			{
				NewInspector?.Invoke(this, insp);
			}, "Inspectors.NewInspector", false, true);
		}

		private void OnNewExplorer(Explorer explorer)
		{
			_logger.DoAndHandleAsCriticalException(() =>
			{
				// SubscribeNewExplorer runs before NewExplorer is raised. The telemetry event and
				// NewExplorerAsync run later, on a task, so exceptions from that part are not
				// caught by this outer handler.
				var expl = explorer.Wrap();
				SubscribeNewExplorer(explorer);
				NewExplorer?.Invoke(this, expl);
				idleRun(() =>
				{
					EvtalixApplication.Telemetry.TrackEvent(TelemetryEvent.ExplorerOpened, null);
					_logger.Debug("Explorers.NewExplorerAsync()");
					NewExplorerAsync?.Invoke(this, expl);
				}, "Explorers.NewExplorerAsync");
			}, "NewExplorer", false, true);
		}
	}
}
