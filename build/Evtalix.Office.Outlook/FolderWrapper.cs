/*
 * Takes a snapshot of an Outlook MAPIFolder's properties once, in the constructor, and keeps the
 * COM folder itself in MAPIFolder. The core properties are read without a guard, so a COM error
 * there ends construction. The optional ones are read in separate try blocks that catch
 * COMException. A failure there is logged as a warning and leaves that property at its default
 * value, null or 0, while the remaining reads continue. The class has no Dispose, so it never
 * releases the folder it holds.
 */
using System.Collections.Generic;
using System.Linq;
using Evtalix.Office.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System.Runtime.InteropServices;

namespace Evtalix.Office.Outlook
{
    public class FolderWrapper : IFolder, IMAPIFolder
    {
        private static readonly Logger _logger = LogManager.GetLogger("MAPIFolderWrapper");
        public FolderWrapper(MAPIFolder folder)
        {
            MAPIFolder = folder;
            StoreID = folder.StoreID;
            Name = folder.Name;
            EntryID = folder.EntryID;
            DefaultMessageClass = folder.DefaultMessageClass;
            DefaultItemType = folder.DefaultItemType;
            WebViewURL = folder.WebViewURL;
            try
            {
                FolderPath = folder.FolderPath;
            }
            catch (COMException comEx)
            {
                _logger.Warn(comEx, "An error while get FolderPath");
            }
            try
            {
                FullFolderPath = folder.FullFolderPath;
            }
            catch (COMException comEx)
            {
                _logger.Warn(comEx, "An error while get FullFolderPath");
            }
            try
            {
                // Both counts share one try: if reading Folders throws, CountOfItems is never read
                // and stays 0. A null collection also counts as 0.
                CountOfFolders = folder.Folders?.Count ?? 0;
                CountOfItems = folder.Items?.Count ?? 0;
            }
            catch(COMException comEx)
            {
                _logger.Warn(comEx, "An error while get Folders or Items");
            }
            try
            {
                // Only the property names are kept; if the read fails, the list stays null rather
                // than empty.
                UserDefinedProperties = folder.UserDefinedProperties.Cast<UserDefinedProperty>().Select(x => x.Name).ToList();
            }
            catch (COMException comEx)
            {
                _logger.Warn(comEx, "An error while get UserDefinedProperties");
            }
        }

        public string Name { get; }
        public string StoreID { get; }
        public string EntryID { get; }
        public string DefaultMessageClass { get; }
        public string FolderPath { get; }
        public string FullFolderPath { get; }
        public string WebViewURL { get; }
        public OlItemType DefaultItemType { get; }
        public int CountOfFolders { get; }
        public int CountOfItems { get; }
        /// <summary>
        /// This is the only settable member; every other value is fixed once the constructor
        /// finishes.
        /// </summary>
        public IEnumerable<string> UserDefinedProperties { get; set; }
        public MAPIFolder MAPIFolder { get; }
    }
}
