/*
 * Implements IEntryService with an OpenEntry that writes the requested key to this class's NLog
 * trace log and then throws NotImplementedException to every caller.
 */
using System;
using Evtalix.TimeTracker.Ui.Model;
using NLog;

namespace Evtalix.TimeTracker.Ui
{
    public class NullEntryService : IEntryService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public void OpenEntry(EntryKey key)
        {
            _logger.Trace("NullEntryService.OpenEntry({0})", key);
            throw new NotImplementedException();
        }
    }

}
