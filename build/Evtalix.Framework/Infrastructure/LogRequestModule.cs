/*
 * Hooks container registrations to write trace-level log lines: one for each created instance,
 * naming its lifetime type, and one for each resolve when LogResolving is on.
 */
using Autofac;
using Autofac.Core;
using NLog;

namespace Evtalix.Framework.Infrastructure
{
    /// <summary>
    /// Logs each instance the container creates and, with LogResolving, each resolve request.
    /// </summary>
    public class LogRequestModule : Module
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public bool LogResolving { get; set; }

        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            // LogResolving is read as each registration is attached, so changing it later has no
            // effect on registrations already attached.
            if (LogResolving)
            {
                registration.Preparing += (sender, args) => _logger.Trace($"Resolving {args.Component.Activator.LimitType}");
            }

            registration.Activated += (sender, args) => _logger.Trace($"Created {args.Instance?.GetType()} ({args.Component.Lifetime.GetType().Name})");
        }
    }
}
