using Microsoft.Office.Core;

namespace Evtalix.Office.Outlook.Ui
{
    /// <summary>
    /// The ribbon control or context menu whose visibility a menu pattern decides (see
    /// ServiceRibbonViewModelBase.InitPatternMap): its id and tag, and the Outlook object it is shown
    /// for (a folder, a store, a selection or an open item).
    /// </summary>
    public class MenuContext : IRibbonControl
    {
        public MenuContext(IRibbonControl control)
        {
            Id = control?.Id;
            Tag = control?.Tag;
            Context = control?.Context;
        }

        public string Id { get; }

        public object Context { get; }

        public string Tag { get; }
    }
}
