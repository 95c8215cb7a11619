/*
 * Ribbon callback contract adding folder context-menu invalidation and tab title.
 */
using Microsoft.Office.Core;


namespace Evtalix.Office.Common
{
    public interface IRibbonViewModel : IRibbonExtensibility
    {
        void InvalidateFolderContextMenu();

        string GetTabTitle();
    }
}
