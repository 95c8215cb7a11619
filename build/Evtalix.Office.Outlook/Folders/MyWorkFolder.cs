/*
 * A tasks folder whose name depends on the product through FolderNames.MyWorkFolderName; it sets
 * no custom icon and defaults to the product's simple view.
 */
using System.Drawing;
using Evtalix.Framework.Licensing;

namespace Evtalix.Office.Outlook.Folders
{
    public class MyWorkFolder : TasksFolderBase
    {
        public MyWorkFolder(RootFolder root) 
            : base(root, FolderNames.MyWorkFolderName)
        {
        }

        protected override Bitmap GetFolderIconBitmap() => null;

        protected override string DefaultFolderView => ProductInfo.Current.ViewNameSimple;
    }
}
