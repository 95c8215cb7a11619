/*
 * Conductor with one active child screen that switches children on navigation events of type
 * TEvent. Handle reuses a child whose runtime type equals the event's ViewModelType, otherwise
 * resolves a new one from the IoC container and adds it, then activates it.
 */
using System.Linq;
using Evtalix.Framework.Events;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui.Events
{
    public class NavigableConductor<TEvent> : ViewModelBaseOneActive, IHandle<TEvent> where TEvent : INavigationEvent<IViewModelBase>
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        public void Handle(TEvent message)
        {
            _logger.Debug("{0}", message);

            // An exact type match, so a subclass of the requested view model is not reused.
            var instance = Items.FirstOrDefault(screen => screen.GetType() == message.ViewModelType);
            if (instance == null)
            {
                _logger.Debug("New ViewModel constructed for {0}", message);
                instance = (IViewModelBase) IoC.GetInstance(message.ViewModelType, null);
                EnsureItem(instance);
            }

            ActivateItem(instance);
        }
    }
}
