/*
 * A tasks folder for watched items, named from FolderNames, with no custom icon and the product's
 * simple view as its default.
 */
namespace Evtalix.Office.Outlook.Folders
{
    using System.Drawing;
    using Evtalix.Framework.Licensing;

    public class MyWatchedFolder : TasksFolderBase
    {
        public MyWatchedFolder(RootFolder root) 
            : base(root, FolderNames.MyWatchedFolderName)
        {
        }

        protected override Bitmap GetFolderIconBitmap() => null;

        protected override string DefaultFolderView => ProductInfo.Current.ViewNameSimple;
    }
}
