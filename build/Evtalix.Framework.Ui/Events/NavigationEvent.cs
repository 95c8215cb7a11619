/*
 * Navigation events, where the generic form names its target view model through T.
 */
using Evtalix.Framework.Events;

namespace Evtalix.Framework.Ui.Events
{
    public class NavigationEvent
    {
        public bool DoNotJournal { get; set; }
    }

    public class NavigationEvent<T> : NavigationEvent, INavigationEvent<T>
    {
        public System.Type ViewModelType => typeof(T);
    }
}
