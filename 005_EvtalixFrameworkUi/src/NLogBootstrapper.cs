using System.Linq;
using System;
using Evtalix.Framework.Infrastructure;
using NLog.Config;
using NLog.Targets;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Helper to ensure Logging output to window gets intialized before it is used.
    /// </summary>
    public static class NLogBootstrapper
    {
        /// <summary>
        /// Set to true only after registration succeeds, so it stays false if Start failed or has
        /// not run.
        /// </summary>
        public static bool initialized = false;

        public static void Start()
        {
            try
            {
                // Single throws unless ReactiveTarget carries exactly one TargetAttribute. That
                // exception is swallowed below.
                TargetAttribute attrib = typeof(ReactiveTarget).GetCustomAttributes(false).OfType<TargetAttribute>().Single();
                // The target is registered under the attribute's name so that logging
                // configuration can refer to it by that name.
                ConfigurationItemFactory.Default.Targets.RegisterDefinition(attrib.Name, typeof(ReactiveTarget));
                initialized = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
