using Microsoft.Office.Interop.Outlook;
using Action = System.Action;

namespace Evtalix.Office.Outlook.Ui {
  public partial class TaskItemListener {

    /// <summary>
    /// Hooks a selected item's open, close, write and property changes to this listener and returns
    /// what unhooks them (run on the next selection in the explorer or when the explorer closes).
    /// Its deletion comes through the wrapper's BeforeAddinItemDelete, so BeforeDelete is not hooked
    /// here as well, which would ask twice.
    /// </summary>
    private Action ListenItem(ItemEvents_10_Event item) {

      ItemEvents_10_OpenEventHandler open = (ref bool cancel) => ItemOpen(item, ref cancel);
      ItemEvents_10_CloseEventHandler close = (ref bool cancel) => ItemClose(item, ref cancel);
      ItemEvents_10_WriteEventHandler write = (ref bool cancel) => ItemWrite(item, ref cancel);
      ItemEvents_10_PropertyChangeEventHandler propertyChange = name => ItemPropertyChange(item, name);

      item.Open += open;
      item.Close += close;
      item.Write += write;
      item.PropertyChange += propertyChange;

      return () => {
        item.Open -= open;
        item.Close -= close;
        item.Write -= write;
        item.PropertyChange -= propertyChange;
      };
    }
  }
}
