using System.Linq;
using System;
using System.IO;
using Evtalix.Framework.Infrastructure;
using NLog;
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

        /// <summary>
        /// Logging for code that runs before the add-in configures its own (the installer): every
        /// level from Debug up goes to log.txt in the product folder, the file a bug report
        /// attaches.
        /// </summary>
        public static LoggingConfiguration GetDefaultConfiguration(string name)
        {
            var config = new LoggingConfiguration();
            var file = new FileTarget(name)
            {
                FileName = Path.Combine(EvtalixApplication.GetProductFolder(), "log.txt"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}"
            };
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
            return config;
        }
    }
}
