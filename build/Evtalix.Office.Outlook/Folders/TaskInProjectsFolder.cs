/*
 * Task folder created under a projects folder that supplies no icon bitmap and clears its parent's
 * traverse cache when created.
 */
using System.Drawing;

namespace Evtalix.Office.Outlook.Folders
{
    public class TaskInProjectsFolder : ChildsAwareFolder
    {
        public TaskInProjectsFolder(FolderWrapper projectsFolder, string projectName) : base(projectsFolder, projectName)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException unless Parent is a ChildsAwareFolder, and the cache
        /// is cleared before the base handler runs.
        /// </summary>
        override protected void OnFolderCreated()
        {
            ((ChildsAwareFolder)this.Parent).ClearTraverseFolderCache();
            base.OnFolderCreated();
        }

        override protected Bitmap GetFolderIconBitmap()
        {
            return null;
        }
    }
}
