/*
 * Represents a query folder beneath a projects folder, named by its query; a null or empty query
 * name becomes the display name "[N/A]" and is logged as a warning, and the folder supplies no
 * icon bitmap of its own.
 */
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Office.Outlook.Folders;
using System.Drawing;
using NLog;

namespace Evtalix.Office.Outlook.Repositories
{
    using FolderWrapper = Evtalix.Office.Outlook.Folders.FolderWrapper;

    public class QueryTaskFolder : ChildsAwareFolder
    {
        static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        public QueryTaskFolder(FolderWrapper projectsFolder, string queryName) 
            : base(projectsFolder, queryName.IsNullOrEmpty() ? "[N/A]" : queryName)
        {
            if(queryName.IsNullOrEmpty())
            {
                _logger.Warn("Empty query name detected.");
            }
        }

        protected override Bitmap GetFolderIconBitmap()
        {
            return null;
        }
    }
}
