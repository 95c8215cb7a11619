/*
 * Initializes the SQLitePCL native SQLite bundle through Batteries_V2.Init, then writes a debug
 * log entry once that call returns.
 */
using Caliburn.Micro;

namespace Evtalix.Framework.Infrastructure
{
    using System.Diagnostics;
    using System.Security;
    using NLog;
    using SQLitePCL;

    public class MultiplatformDllLoader
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static void Initialize()
        {
            SQLitePCL.Batteries_V2.Init();
            _logger.Debug("SQLitePCL.Batteries.Init() done");
        }
    }

}
