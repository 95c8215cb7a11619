/*
 * Represents the projects folder under the root, giving it its own icon and using the product's
 * detailed view name as its default view.
 */
using System.Drawing;
using Evtalix.Framework.Licensing;
using Evtalix.Office.Outlook.Properties;

namespace Evtalix.Office.Outlook.Folders
{
	public class ProjectsFolder : ChildsAwareFolder
	{
		public ProjectsFolder(RootFolder root)
			: base(root, FolderNames.ProjectFolderName)
		{
		}

		protected override Bitmap GetFolderIconBitmap()
			=> OlResx.projectdirectory_foldericon_32x32;

		protected override string DefaultFolderView
			=> ProductInfo.Current.ViewNameDetailed;
	}
}
