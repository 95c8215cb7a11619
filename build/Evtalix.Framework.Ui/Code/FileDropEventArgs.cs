using System.Collections.Generic;
using System.Windows;

namespace Evtalix.Framework.Ui.Code
{
    /// <summary>
    /// Files dropped on a rich text editor: the handler adds them and hands back the names the
    /// editor inserts.
    /// </summary>
    public class FileDropEventArgs
    {
        public DragEventArgs DragEventArgs { get; set; }

        public IEnumerable<string> AddedFileNames { get; set; }
    }
}
