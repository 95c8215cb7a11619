using System.Diagnostics;

namespace Evtalix.Framework.Infrastructure
{
    /// <summary>
    /// The clock of the startup log: started when the process first uses it.
    /// </summary>
    public static class StartupTiming
    {
        public static readonly Stopwatch GlobalStopwatch = Stopwatch.StartNew();
    }
}
