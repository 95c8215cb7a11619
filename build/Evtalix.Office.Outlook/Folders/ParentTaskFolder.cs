/*
 * Behaves like TaskInProjectsFolder, including its folder-creation handling, and likewise returns
 * null for the folder icon bitmap.
 */
using System.Drawing;

namespace Evtalix.Office.Outlook.Folders
{
    public class ParentTaskFolder : TaskInProjectsFolder
    {
        public ParentTaskFolder(FolderWrapper projectsFolder, string projectName) : base(projectsFolder, projectName)
        {
        }

        override protected Bitmap GetFolderIconBitmap()
        {
            return null;
        }
    }
}
