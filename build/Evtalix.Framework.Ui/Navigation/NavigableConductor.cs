using System;
using System.Linq;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui.Navigation
{
    /// <summary>
    /// Responsible for loading ViewModels into the correct screen based upon navigation events.
    /// </summary>
    /// <typeparam name="TEvent">The type of event it will respond to.</typeparam>
    public class NavigableConductor<TEvent> : Caliburn.Micro.Conductor<Caliburn.Micro.IScreen>.Collection.OneActive, IHandle<TEvent> where TEvent : INavigationEvent<IScreen>
    {
        private static Logger AnotarLogger = LogManager.GetCurrentClassLogger();

        public void Handle(TEvent message)
        {
            if (message == null)
            {
                throw new System.ArgumentNullException("message", "[NullGuard] message is null.");
            }
            AnotarLogger.Trace("Method: 'Void Handle(TEvent)'. Line: ~16. {0}", message);
            //if the ViewModel already exists, activate it. If not, check if it's 
            //registered with the IoC container and initialize it for use as a ViewModel
            var oldVm = Items.FirstOrDefault(screen => screen.GetType() == message.ViewModelType);
            if (oldVm != null)
            {
                ActivateItem(oldVm);
            }
            else
            {
                AnotarLogger.Trace("Method: 'Void Handle(TEvent)'. Line: ~21. New ViewModel constructed for {0}", message);
                // Resolved with a null key. The cast throws if the container returns something
                // that is not an IScreen.
                var vm = (IScreen)Caliburn.Micro.IoC.GetInstance(message.ViewModelType, null);
                // Added to Items first, so a later event for the same type finds this instance and
                // reuses it.
                EnsureItem(vm);
                ActivateItem(vm);
            }
        }
    }
}
