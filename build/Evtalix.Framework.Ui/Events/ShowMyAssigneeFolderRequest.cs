/*
 * Empty event class with no data; its type alone is the message.
 */
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui.ViewModels.Common;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Events
{
    public class ShowMyAssigneeFolderRequest: EventBase
    {
        
    }
}
