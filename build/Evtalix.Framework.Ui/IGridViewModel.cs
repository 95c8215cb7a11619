using System;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// A grid screen as its grid behaviours see it: it asks its grid to print.
    /// </summary>
    public interface IGridViewModel
    {
        event EventHandler Print;
    }
}
