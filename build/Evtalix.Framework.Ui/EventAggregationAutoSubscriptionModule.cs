using Autofac;
using Autofac.Core;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Subscribes each instance the container creates that handles messages (IHandle) to the event
    /// aggregator, so the startable event handlers and listeners get what is published. Screens
    /// (IDoNotAutoSubscribeOnEvents) subscribe themselves when initialized.
    /// </summary>
    public class EventAggregationAutoSubscriptionModule : Module
    {
        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            registration.Activated += (sender, e) =>
            {
                if (e.Instance is IHandle && !(e.Instance is IDoNotAutoSubscribeOnEvents) && !(e.Instance is IEventAggregator))
                {
                    e.Context.Resolve<IEventAggregator>().Subscribe(e.Instance);
                }
            };
        }
    }
}
