// Stand-in for System.Windows.Interactivity: EventTrigger, the trigger that reacts to an event of the element it is attached to.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// Only the hook a derived trigger overrides to filter the event. The project attaches no
    /// actions to triggers, so the base has none to run.
    /// </summary>
    public class EventTrigger : DependencyObject
    {
        protected virtual void OnEvent(EventArgs eventArgs)
        {
        }
    }
}
