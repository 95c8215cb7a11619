/*
 * An NLog wrapper layout renderer registered under the name "cleanup" strips compiler-services
 * frames and async boundary markers from the text it wraps. Transform hands the wrapped output to
 * ClenUpTplStack, which splits on CR and LF, drops blank lines and any line containing one of
 * three markers (case-insensitive), and rejoins the rest with "\n". Init registers the renderer
 * with NLog's default factory, and a static flag stops it from registering twice.
 */
namespace Evtalix.Framework.Infrastructure
{
    using NLog;
    using NLog.Config;
    using NLog.LayoutRenderers;
    using NLog.LayoutRenderers.Wrappers;
    using NLog.Layouts;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [LayoutRenderer("cleanup")]
    public class AsyncExceptionsCleanupRenderer : WrapperLayoutRendererBase
    {
        protected override string Transform(string text)
        {
            return ClenUpTplStack(text);
        }

        /// <summary>
        /// Removes compiler services and async boundary lines from an exception stack trace.
        /// </summary>
        public static string ClenUpTplStack(string msg)
        {
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries turns "a\r\nb" into
            // ["a","b"], so CRLF input comes back with LF endings only.
            List<string> lines = msg
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => l.IndexOf("at Microsoft.Runtime.CompilerServices", StringComparison.OrdinalIgnoreCase) == -1
                            && l.IndexOf("at System.Runtime.CompilerServices", StringComparison.OrdinalIgnoreCase) == -1
                            && l.IndexOf("End of stack trace from previous location", StringComparison.OrdinalIgnoreCase) == -1)
                .ToList();
            return string.Join("\n", lines);
        }

        private static bool initialized = false;

        public static void Init()
        {
            // Later calls return here, so RegisterDefinition runs only once while the flag stays
            // set.
            if (initialized)
                return;

            // Register layout renderer
            ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("cleanup", typeof(AsyncExceptionsCleanupRenderer));

            initialized = true;
        }
    }
}
