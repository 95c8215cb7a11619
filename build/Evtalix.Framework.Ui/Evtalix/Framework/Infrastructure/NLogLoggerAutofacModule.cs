/*
 * Autofac module that hooks each component registration and writes Trace entries at the Preparing,
 * Activating and Activated stages. Each entry carries the registration's activator and the
 * milliseconds elapsed on StartupTiming.GlobalStopwatch, giving a timeline of component
 * resolution.
 */
using Autofac.Core;
using Autofac.Core.Registration;
using Evtalix.Framework.Ui;
using NLog;

namespace Evtalix.Framework.Infrastructure
{
    public class NLogLoggerAutofacModule : Autofac.Module
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry,
            IComponentRegistration registration)
        {
            registration.Preparing += (s, e) =>
            {
                // The sender is cast to the concrete ComponentRegistration class, so a
                // registration of another IComponentRegistration type would make this handler
                // throw InvalidCastException.
                var activator = (ComponentRegistration) s;
                _logger.Trace("Preparing {0}: {1} ms", activator.Activator, StartupTiming.GlobalStopwatch.ElapsedMilliseconds);
            };
            registration.Activating += (s, e) =>
            {
                var activator = (ComponentRegistration) s;
                _logger.Trace("Activating {0}: {1} ms", activator.Activator, StartupTiming.GlobalStopwatch.ElapsedMilliseconds);
            };
            registration.Activated += (s, e) =>
            {
                var activator = (ComponentRegistration) s;
                _logger.Trace("Activated {0}: {1} ms", activator.Activator, StartupTiming.GlobalStopwatch.ElapsedMilliseconds);
            };
            // Calling the base keeps the default module behavior after the handlers are attached.
            base.AttachToComponentRegistration(componentRegistry, registration);
        }
    }
}
