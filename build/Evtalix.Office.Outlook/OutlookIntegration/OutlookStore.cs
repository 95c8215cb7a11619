/*
 * Finds, creates and removes the Outlook data store that holds the add-in's folders, and exposes
 * it through a lazily built OutlookStoreWrapper. The first read of that property, directly or
 * through StoreId, RootFolder and the other forwarding properties, runs the factory that Init sets
 * up. That factory calls GerOrCreateStore, which tries the saved StoreId, then the default
 * data-file store, then a store found by display name, and finally a new PST file. It then builds
 * the wrapper and keeps StorageSettings.UseIndependentStore and the root folder's web view in step
 * with the result. A semaphore serializes the store search, and a version string stamped on the
 * root folder lets IsUpdateNeeded compare it against CurrentStoreVersion.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Properties;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Logger = NLog.Logger;
using Exception = System.Exception;

// ReSharper disable All

namespace Evtalix.Office.Outlook.OutlookIntegration
{
    using FolderWrapper = Evtalix.Office.Outlook.Folders.FolderWrapper;

    public partial class OutlookStore
    {
        private readonly OlApplicationWrapper _olApp;
        private readonly ISettingsProvider _settingsManager;
        private readonly IProductInfo _productInfo;
        /// <summary>
        /// The TaskLocator is resolved only on its first read through the TaskLocator property.
        /// </summary>
        private readonly Lazy<TaskLocator> _taskLocator;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public TaskLocator TaskLocator => _taskLocator.Value;

        /// <summary>
        /// This field is not readonly because Init replaces it with a fresh Lazy after a failed
        /// build.
        /// </summary>
        private Lazy<IStoreWrapper> _storeWrapper;
        public IStoreWrapper OutlookStoreWrapper
        {
            get
            {
                try
                {
                    return _storeWrapper.Value;
                }
                catch (Exception e)
                {
                    Logger.Fatal(e, "An error while try get a store");
                    // A Lazy built from a factory in its default mode caches a thrown exception
                    // and rethrows it on every later read. Calling Init swaps in a new Lazy, so
                    // the next access retries the whole lookup. The current caller still receives
                    // the original exception.
                    Init();
                    throw;
                }
            }
        }

        //Hack for InteroptStoreBase Tests
        public OutlookStore(bool unittest = false)
        {
            // Only a true argument is accepted; false throws. This overload leaves the Outlook,
            // settings and product fields unset, so every member that reads them cannot work.
            if (unittest == false)
            {
                throw new NotSupportedException();
            }
        }

        public OutlookStore(OlApplicationWrapper olApplicationWrapper, ISettingsProvider settingsManager,
            IProductInfo productInfo, Lazy<TaskLocator> taskLocator)
        {
            _semaphoreSlim = new SemaphoreSlim(1);
            _olApp = olApplicationWrapper;
            _settingsManager = settingsManager;
            _productInfo = productInfo;
            _taskLocator = taskLocator;
            // Init only installs the factory. No Outlook call happens until OutlookStoreWrapper is
            // first read.
            Init();
        }

        private void Init()
        {
            _storeWrapper = new Lazy<IStoreWrapper>(() =>
            {
                // The default-store lookup here only writes a log line. Any failure is logged and
                // swallowed so that it cannot stop the real store selection below.
                try
                {
                    using (var store = GerDefaultStore().WithComCleanup())
                    {
                        Logger.Info($"Store {store.Resource.DisplayName},Path: {store.Resource.FilePath},ExType: {store.Resource.ExchangeStoreType:G}," +
                                    $"CachedEx: {store.Resource.IsCachedExchange}," +
                                    $"DataFileStore: {store.Resource.IsDataFileStore}  initializing.");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"An error while get default store: {e.Message}");
                }

                // The store COM object is released when this block ends. The wrapper reads
                // everything it keeps, such as the ID, top folder and flags, inside its
                // constructor before that.
                using (var store = GerOrCreateStore().WithComCleanup())
                {
                    Logger.Info($"Store {store.Resource.DisplayName}," +
                                $"Path: {store.Resource.FilePath},ExType: {store.Resource.ExchangeStoreType:G}," +
                                $"CachedEx: {store.Resource.IsCachedExchange}," +
                                $"DataFileStore: {store.Resource.IsDataFileStore}  initializing.");
                    var homepage = GetHomePagePath();
                    var wrapper = new OutlookStoreWrapper(store.Resource, _productInfo.StoreDisplayName, homepage);
                    // This keeps the saved UseIndependentStore flag equal to the outcome. For
                    // example, a store whose top folder is named StoreDisplayName sets the flag to
                    // true, and a shared default store sets it to false.
                    if (wrapper.IsOwnStore != SettingsManager.Current.StorageSettings.UseIndependentStore)
                    {
                        _settingsManager.UpdateSettings<StorageSettings>(x => x.UseIndependentStore = wrapper.IsOwnStore,
                            "Init");
                    }

                    //if exists homepage and isn't own store - and isn't actual version
                    if (!homepage.IsNullOrEmpty() && wrapper.IsOwnStore == false &&
                        wrapper.RootFolder.WebViewURL != homepage)
                    {
                        // After the root folder's web view is changed, the wrapper is built again
                        // so that RootFolder reflects the new URL instead of the old snapshot.
                        _olApp.UpdateFolderWebView(wrapper.RootFolder, homepage);
                        wrapper = new OutlookStoreWrapper(store.Resource, _productInfo.StoreDisplayName, homepage);
                    }

                    return wrapper;
                }
            });
        }

        public bool IsItStoreFolder(IFolder folder)
        {
            // For a null folder, the comparison is null against StoreId, so it is false whenever a
            // store was found. Reading StoreId triggers the lazy store build.
            return folder?.StoreID == StoreId;
        }

        /// <summary>
        /// Each forwarding property below reads OutlookStoreWrapper. The first call can therefore
        /// run the full store search or rethrow its failure.
        /// </summary>
        public virtual string StoreId => OutlookStoreWrapper.StoreId;

        public virtual RootFolder RootFolder => OutlookStoreWrapper.RootFolder;

        public virtual bool IsOwnStore => OutlookStoreWrapper.IsOwnStore;

        public virtual bool IsConversationEnabled => OutlookStoreWrapper.IsConversationEnabled;

        public virtual FolderWrapper StoreRootFolder => OutlookStoreWrapper.StoreRootFolder;

        #region private

        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// StorageName and VersionPropertyName identify where the version string is kept on the
        /// root folder. CurrentStoreVersion is the value written by SetStoreVersion and expected by
        /// IsUpdateNeeded.
        /// </summary>
        private const string StorageName = "Evtalix Storage";
        private const string VersionPropertyName = "StoreVersion";
        private const string CurrentStoreVersion = "1.4";

        protected string GetStoreVersion()
        {
            try
            {
                return OlApplicationWrapper.Instance.GetVersionOfStore(StoreRootFolder, StorageName,
                    VersionPropertyName);
            }
            catch (Exception exception)
            {
                // On failure, the method returns the literal "error" instead of throwing.
                // IsUpdateNeeded treats that value as "no update".
                EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, nameof(GetStoreVersion) + "()");
                Logger.Warn(exception, $"{nameof(GetStoreVersion)}()");
            }

            return "error";
        }

        private static void SetStoreVersion(IFolder rootFolder)
        {
            try
            {
                // Failures are only logged, so store creation and renaming continue even if the
                // version stamp cannot be written.
                OlApplicationWrapper.Instance.SetVersionOfStore(rootFolder, StorageName, CurrentStoreVersion,
                    VersionPropertyName);
                Logger.Debug("Store version is set to " + CurrentStoreVersion);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Exception while updating Store version.");
            }
        }

        public bool IsUpdateNeeded()
        {
            var version = GetStoreVersion();
            Logger.Debug("Store version is " + version);
            if (version == "error")
            {
                return false;
            }

            // The comparison ignores case. A stored "1.3" gives true and "1.4" gives false, and a
            // missing stamp that reads back as a different string also counts as needing an
            // update.
            return !CurrentStoreVersion.Equals(version, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion

        public virtual void Delete()
        {
            // For the add-in's own store, the whole store is detached from the session. In a
            // shared store, only the add-in's root folder is emptied and deleted.
            if (IsOwnStore)
            {
                Logger.Info("Deleting '{0}' data store...", _productInfo.StoreDisplayName);
                try
                {
                    RootFolder.Cleanup();
                    using (var item = GetStoreById(StoreId).WithComCleanup())
                    {
                        //Отсоеденить Outlook Store и обнулить настройки
                        item.Resource.Session.RemoveStore(item.Resource.GetRootFolder());
                        // StoreId is cleared so that the next GerOrCreateStore call does not try
                        // to reopen the removed store.
                        _settingsManager.UpdateSettings<AddinSettings>(x => x.StoreId = null, "Delete");
                        Logger.Info("Store deleted.");
                    }
                }
                catch (Exception exception)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, "Store.Delete");
                    Logger.Error(exception, "An error while deleting / removing outlook data store file.");
                }
            }
            else
            {
                Logger.Info("Deleting '{0}' root folder...", RootFolder.FolderPath);
                try
                {
                    // Cleanup runs twice with a one-second pause between runs. The web view is
                    // then reset to an empty URL before the folder itself is deleted.
                    RootFolder.Cleanup();
                    Thread.Sleep(1000);
                    RootFolder.Cleanup();
                    _olApp.UpdateFolderWebView(RootFolder, "");
                    _settingsManager.UpdateSettings<AddinSettings>(x => x.StoreId = null, "Delete");
                    Thread.Sleep(1000);
                    // Deletion is tried up to three times. A COMException is logged and followed
                    // by a three-second pause, including after the third failed attempt. Any other
                    // exception ends the loop and is handled by the outer catch.
                    for (var i = 1; i <= 3; i++)
                    {
                        try
                        {
                            _olApp.DeleteFolder(RootFolder.EntryID, RootFolder.StoreID);
                            break;
                        }
                        catch (COMException ex)
                        {
                            Logger.Error(ex, $"An error while deleting root folder {i} times.");
                        }

                        Thread.Sleep(3000);
                    }
                }
                catch (Exception exception)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(exception, "Store.Folder.Delete");
                    Logger.Error(exception, "An error while deleting outlook folder.");
                }
            }
        }

        #region private

        private Store GerOrCreateStore()
        {
            // The semaphore allows one search at a time. The finally block releases it on every
            // exit, including the early returns and the rethrow.
            _semaphoreSlim.Wait();
            try
            {
                Logger.Debug("Looking for data store...");
                var nameSpace = _olApp.NameSpace;
                var settings = _settingsManager.LoadSettings<AddinSettings>();
                // Step one is to reuse the saved store ID. A COMException here means the store is
                // gone, and the search falls through to the next steps.
                if (!string.IsNullOrWhiteSpace(settings.StoreId))
                {
                    try
                    {
                        var store = nameSpace.GetStoreFromID(settings.StoreId);
                        Logger.Debug($"Using store #{settings.StoreId}.");
                        return store;
                    }
                    catch (COMException exception)
                    {
                        Logger.Warn(exception, "Store not found. #{0}", settings.StoreId);
                    }
                }

                Store store1 = null;
                try
                {
                    // Step two applies only while the independent-store flag is off. The default
                    // store is taken if it is open and file-backed. Its ID is saved and its root
                    // folder gets the version stamp.
                    if (SettingsManager.Current.StorageSettings.UseIndependentStore == false)
                    {
                        Logger.Debug("Looking default data store...");
                        try
                        {
                            var defaultStore = nameSpace.DefaultStore;
                            if (defaultStore.IsOpen && defaultStore.IsDataFileStore)
                            {
                                settings.StoreId = defaultStore.StoreID;
                                _settingsManager.SaveSettings<AddinSettings>(settings);
                                var defaultRootFolder = defaultStore.GetRootFolder();
                                try
                                {
                                    SetStoreVersion(defaultRootFolder.Wrap());
                                }
                                finally
                                {
                                    defaultRootFolder.ReleaseComObject();
                                }

                                return defaultStore;
                            }

                            Logger.Warn("The store cannot be opened. #{0}", settings.StoreId);
                        }
                        catch (COMException exception)
                        {
                            Logger.Error(exception, "An error while open a store");
                        }
                    }

                    // Step three looks the store up by display name. A COMException from the
                    // indexer is treated as not found and leaves store1 null.
                    Logger.Debug("Searching by store display name");
                    try
                    {
                        store1 = nameSpace.Stores[_productInfo.StoreDisplayName];
                    }
                    catch (COMException)
                    {
                        Logger.Debug("Not found a store '{0}'", _productInfo.StoreDisplayName);
                    }

                    if (store1 == null)
                    {
                        // When no store is found by name, a new PST is created. Its top folder is
                        // named and stamped inside CreateDataStore.
                        store1 = CreateDataStore(nameSpace, _productInfo.StoreDisplayName);
                    }
                    else
                    {
                        var rootFolder = store1.GetRootFolder();
                        try
                        {
                            // If the found store's top folder has another name, it is renamed to
                            // the display name and stamped. Errors here are logged but do not
                            // abort the selection.
                            if (rootFolder.Name != _productInfo.StoreDisplayName)
                            {
                                rootFolder.Name = _productInfo.StoreDisplayName;
                                SetStoreVersion(rootFolder.Wrap());
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "An error while updating a root folder of the loaded store.");
                        }
                        finally
                        {
                            rootFolder.ReleaseComObject();
                        }
                    }

                    // Whichever store was found or created in step three is saved as the current
                    // store and marks the add-in as using an independent store.
                    settings.StoreId = store1.StoreID;
                    _settingsManager.SaveSettings<AddinSettings>(settings);
                    _settingsManager.UpdateSettings<StorageSettings>(x => x.UseIndependentStore = true, "GerOrCreateStore");
                }
                catch (Exception exception1)
                {
                    Logger.Error(exception1, "An error while get/create a store");
                    // Failures in steps two and three are logged and rethrown. Through the Lazy
                    // factory, they reach the OutlookStoreWrapper getter.
                    throw;
                }

                return store1;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private Store GerDefaultStore()
        {
            try
            {
                Logger.Debug("Looking for default data store...");
                var nameSpace = _olApp.NameSpace;
                // The returned store is released by the WithComCleanup block in Init.
                return nameSpace.DefaultStore;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private Store CreateDataStore(NameSpace nameSpace, string name)
        {
            // The Stores collection is captured before AddStore. The first path search uses it,
            // and later retries read nameSpace.Stores again.
            var stores = nameSpace.Stores;
            var filenameForNewStore = GetFileNameForNewStore();
            var addStoreError = false;
            try
            {
                nameSpace.AddStore(filenameForNewStore);
            }
            catch (COMException e)
            {
                Logger.Warn(e, $"Can't add store '{filenameForNewStore}'. Trying again after some delay...");
                addStoreError = true;
            }

            if (addStoreError)
            {
                for (var ss = 0; ss < 3; ss++)
                {
                    try
                    {
                        Thread.Sleep(1000);
                        // Each retry inserts a suffix before .pst in the previous name, so the
                        // suffixes accumulate: Name.pst becomes Name_0.pst, then Name_0_1.pst,
                        // then Name_0_1_2.pst.
                        filenameForNewStore = filenameForNewStore.Replace(".pst", $"_{ss}.pst");
                        Logger.Debug($"Creating store '{filenameForNewStore}'");
                        nameSpace.AddStore(filenameForNewStore);
                        Logger.Info($"Store '{filenameForNewStore}' created");
                    }
                    catch (COMException e)
                    {
                        Logger.Error($"{ss}: Can't add store '{filenameForNewStore}'.");
                        // A third failed retry throws InvalidOperationException and keeps the last
                        // COMException as its inner exception.
                        if (ss == 2)
                        {
                            throw new InvalidOperationException($"Can't add store '{filenameForNewStore}'.", e);
                        }

                        continue;
                    }

                    break;
                }
            }

            var storeId = FindStoreByPath(stores, filenameForNewStore);
            // After the first search, up to four more searches run with a 1.5-second pause before
            // each, for at most six seconds of waiting. The method throws if none of them finds
            // the new file.
            for (var i = 3; string.IsNullOrEmpty(storeId) && i >= 0; i--)
            {
                Thread.Sleep(1500);
                storeId = FindStoreByPath(nameSpace.Stores, filenameForNewStore);
            }

            if (string.IsNullOrEmpty(storeId))
            {
                Logger.Warn("Can't find created data store.");
                throw new InvalidOperationException("Can't find created data store.");
            }

            var store = nameSpace.GetStoreFromID(storeId);
            var rootFolder = store.GetRootFolder();
            try
            {
                // The new store's top folder gets the display name and the version stamp. If this
                // fails, the error is logged and the store is still returned.
                rootFolder.Name = name;
                SetStoreVersion(rootFolder.Wrap());
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error while updating a root folder of the created store.");
            }
            finally
            {
                rootFolder.ReleaseComObject();
            }

            Logger.Info("New store created ({0})", filenameForNewStore);
            return store;
        }

        #endregion

        #region private

        private static string FindStoreByPath(Stores stores, string storePath)
        {
            string result = null;
            var storeCount = stores.Count;
            var logForErrorStore = new StringBuilder();
            // The Stores collection is indexed from 1 to Count.
            for (var i = 1; i <= storeCount; i++)
            {
                try
                {
                    var store = stores[i];
                    logForErrorStore.AppendLine($"Checking store '{store.DisplayName}'/'{store.FilePath}'/{store.StoreID} isfile/{store.IsDataFileStore};isopen/{store.IsOpen}");
                    if (!store.IsDataFileStore || store.FilePath.IsNullOrEmpty())
                    {
                        continue;
                    }

                    // Matching is by case-insensitive path suffix, so the full path of the new
                    // file matches the store opened from it. The first open match wins, and a
                    // matching store that is not open is skipped.
                    if (store.FilePath.EndsWith(storePath, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!store.IsOpen)
                        {
                            Logger.Warn($"Store '{store.FilePath}' is not opened.");
                            continue;
                        }

                        result = store.StoreID;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A store that throws while its properties are read is logged and skipped, so
                    // one broken store does not stop the scan.
                    Logger.Error(e, "Error while enumerating stores");
                }
            }

            // The accumulated description of every store checked is logged only when nothing
            // matched.
            if (string.IsNullOrEmpty(result))
            {
                Logger.Warn($"Can't find created data store. History -> {logForErrorStore}");
            }

            return result;
        }

        private string GetFileNameForNewStore()
        {
            try
            {
                // The product folder is cleared of every .pst file and every file matching
                // *log*.txt. Each file that cannot be deleted is logged and skipped, and any other
                // error in this cleanup is only a warning.
                var productFolder = EvtalixApplication.GetProductFolder();
                if (Directory.Exists(productFolder))
                {
                    foreach (var file in Directory.EnumerateFiles(productFolder, "*.pst"))
                    {
                        try
                        {
                            File.Delete(file);
                            Logger.Info($"Deleted old roaming pst file '{file}'.");
                        }
                        catch (Exception e)
                        {
                            Logger.Info(e, $"Can't delete old roaming pst file '{file}'.");
                        }
                    }

                    foreach (var file in Directory.EnumerateFiles(productFolder, "*log*.txt"))
                    {
                        try
                        {
                            File.Delete(file);
                            Logger.Info($"Deleted old roaming log file '{file}'.");
                        }
                        catch (Exception e)
                        {
                            Logger.Info(e, $"Can't delete old roaming log file '{file}'.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Error cleaning up old roaming pst files.");
            }

            // The new store always goes into the local product folder, which is created if it is
            // missing.
            var productFolderLocal = EvtalixApplication.GetProductFolderLocal();
            Directory.CreateDirectory(productFolderLocal);

            var fileName = Path.Combine(productFolderLocal, _productInfo.StoreFileName + ".pst");

            // While the candidate exists, the method tries to delete it and then moves to the next
            // numbered name. For example, if StoreFileName.pst exists, it is deleted and
            // StoreFileName2.pst is checked next, so the result is StoreFileName2.pst even when
            // the deletion succeeded. Numbering stops at 98, and that name is returned whether or
            // not it exists.
            for (int i = 2; i < 99 && File.Exists(fileName); i++)
            {
                try
                {
                    Logger.Info("Deleting old store file: {0}.", fileName);
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    Logger.Info("Error: {0}", e.Message);
                }

                fileName = Path.Combine(productFolderLocal, $"{_productInfo.StoreFileName}{i}.pst");
            }

            return fileName;
        }

        private Store GetStoreById(string storeId)
        {
            using (var nameSpace = _olApp.NameSpace.WithComCleanup())
            {
                // Only the NameSpace is released here. The returned Store is left for the caller
                // to release, as Delete does with WithComCleanup.
                return nameSpace.Resource.GetStoreFromID(storeId);
            }
        }

        private string GetHomePagePath()
        {
            var fileNameHtm = Path.Combine(Thread.GetDomain().BaseDirectory, "x86", "Evtalix.Office.Outlook.Homepage.dll");
            if (File.Exists(fileNameHtm))
            {
                // FullName turns the combined path into an absolute, normalized path before it is
                // put into the URL template.
                fileNameHtm = new FileInfo(fileNameHtm).FullName;
            }

            if (!File.Exists(fileNameHtm))
            {
                // An empty result makes Init skip the web view update and makes the wrapper use
                // the constructor without a homepage.
                return string.Empty;
            }

            // The resource template receives the file path and the upper-cased store display name.
            return string.Format(OlResx.AddinConstants_RootFolder_HomePage, fileNameHtm,
                ProductInfo.Current.StoreDisplayName.ToUpperInvariant());
        }

        public T CreateItem<T>(IFolder fodler, string messageClass)
        {
            // The returned object is cast directly, so a mismatched T throws InvalidCastException.
            return (T)OlApplicationWrapper.Instance.CreateItem(fodler, messageClass);
        }

        public IFolder Update(IFolder folder)
        {
            var olFolder = OlApplicationWrapper.Instance.GetFolder(folder);
            // A folder that cannot be resolved yields null rather than an exception.
            if (olFolder == null)
            {
                return null;
            }

            string entryId = null;
            try
            {
                // EntryID is read first because the COM folder is released in finally, and the
                // return statement needs the ID to fetch a fresh folder.
                entryId = olFolder.EntryID;
                // Name and WebViewURL are written only when they differ by ordinal comparison,
                // which avoids needless COM property writes.
                if (!string.Equals(olFolder.Name, folder.Name, StringComparison.Ordinal))
                {
                    olFolder.Name = folder.Name;
                }

                if (!string.Equals(olFolder.WebViewURL, folder.WebViewURL, StringComparison.Ordinal))
                {
                    olFolder.WebViewURL = folder.WebViewURL;
                }
            }
            catch (COMException e)
            {
                // A COM error is logged, and the method still returns the folder fetched again by
                // the EntryID it read.
                Logger.Error(e, $"An error while Update folder {folder.Name}");
            }
            finally
            {
                olFolder?.ReleaseComObject();
            }

            // The EntryID was read before ReleaseComObject.
            return OlApplicationWrapper.Instance.GetFolderByEntryID(entryId, null);
        }

        #endregion
    }
}
