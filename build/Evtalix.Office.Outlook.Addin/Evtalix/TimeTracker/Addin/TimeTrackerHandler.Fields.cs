using System;
using System.Collections.Concurrent;
using Evtalix.Office.Outlook;

namespace Evtalix.TimeTracker.Addin
{
    public partial class TimeTrackerHandler
    {
        private readonly OlApplicationWrapper _application;

        /// <summary>
        /// The open Outlook windows (inspectors) by their id; their items are pinged while open.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, InspectorWrapper> _wrappedInspectors;
    }
}
