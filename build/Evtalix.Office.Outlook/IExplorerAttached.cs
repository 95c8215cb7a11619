/*
 * Disposable component bound to an ExplorerWrapper and told of selection changes.
 */
using System;


namespace Evtalix.Office.Outlook
{
    public interface IExplorerAttached : IDisposable
    {
        void Attach(ExplorerWrapper explorer);

        void SelectionChanged(SelectionWrapper selection);
    }
}
