/*
 * Task folder wrapper that can walk its subfolder tree. TraverseFolder visits this folder and
 * every descendant depth-first, keeps those whose user-defined properties contain the product's
 * property ID name, and caches that list on first use. ClearTraverseFolderCache drops this cache
 * and the cache of each ChildsAwareFolder ancestor, and Cleanup clears it after the base cleanup
 * so the next traversal is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Licensing;
using NLog;

namespace Evtalix.Office.Outlook.Folders
{
    public class ChildsAwareFolder : TasksFolderBase
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(ChildsAwareFolder));
        /// <summary>
        /// Null until the first TraverseFolder call, and again after ClearTraverseFolderCache.
        /// </summary>
        private List<IFolder> _traverseFolderCache;
        protected ChildsAwareFolder (FolderWrapper root, string folderName) : base(root, folderName)
        {
        }

        /// <summary>
        /// No BeforeFolderMove handler is attached, so moves of this folder are not cancelled.
        /// </summary>
        public override void Unmovable ()
        {
        }

        public override IEnumerable<IFolder> TraverseFolder()
        {
            // The match is case-insensitive and can include this folder itself; ToList makes the
            // walk happen once per cache fill.
            return _traverseFolderCache ?? (_traverseFolderCache = TraverseFolder(this).Where(f => f.UserDefinedProperties.Any(x => string.Equals(x, ProductInfo.Current.PropertyIDName, StringComparison.OrdinalIgnoreCase))).ToList());
        }

        public IEnumerable<IFolder> GetChilds()
        {
            return OlApplicationWrapper.Instance.GetChildFolders(this);
        }

        /// <summary>
        /// Pre-order and lazy: the root is yielded first, and each child's subtree is fetched only
        /// when enumeration reaches it.
        /// </summary>
        private IEnumerable<IFolder> TraverseFolder(IFolder root)
        {
            yield return root;
            var folders = OlApplicationWrapper.Instance.GetChildFolders(root);
            
            foreach (IFolder folder in folders)
            {
                foreach (IFolder child in TraverseFolder(folder))
                {
                    yield return child;
                }
            }
        }

        public void ClearTraverseFolderCache()
        {
            // Ancestors are cleared too, because their cached lists may contain folders from this
            // subtree.
            _traverseFolderCache = null;
            (Parent as ChildsAwareFolder)?.ClearTraverseFolderCache();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            ClearTraverseFolderCache();
        }
    }
}
