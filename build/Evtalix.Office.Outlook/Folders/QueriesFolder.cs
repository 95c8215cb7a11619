/*
 * A folder holding query children, named from resources, shown with the Office "Filter" image and
 * opened in the product's simple view.
 */
using System.Drawing;
using NLog;
using Evtalix.Framework.Licensing;

namespace Evtalix.Office.Outlook.Folders
{
    public class QueriesFolder : ChildsAwareFolder
    {
        public QueriesFolder(RootFolder root) 
            : base(root, FolderNames.QueriesFolderName)
        {
        }

        protected override Bitmap GetFolderIconBitmap() => OlApplicationWrapper.Instance.GetImageMso("Filter");

        protected override string DefaultFolderView => ProductInfo.Current.ViewNameSimple;

        #region Fields
        /// <summary>
        /// One logger instance is shared by all QueriesFolder objects.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetLogger("QueriesFolder");
        #endregion
    }
}
