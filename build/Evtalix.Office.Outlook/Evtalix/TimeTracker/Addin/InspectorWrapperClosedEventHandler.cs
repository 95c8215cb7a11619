/*
 * Callback delegate taking only a Guid, the type of IInspectorWrapper.Id.
 */
using System;

namespace Evtalix.TimeTracker.Addin
{
    public delegate void InspectorWrapperClosedEventHandler(Guid id);
}
