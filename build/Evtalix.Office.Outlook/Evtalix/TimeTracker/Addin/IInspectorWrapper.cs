using System;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.TimeTracker.Addin
{
    /// <summary>
    /// Pairs an Inspector with a Guid, the same type the closed delegate passes.
    /// </summary>
    public interface IInspectorWrapper
    {
        /// <summary>
        /// Gets a GUID that uniquely identifies an inspector wrapper instance.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets an outlook Inspector object.
        /// </summary>
        Inspector Inspector { get; }
    }
}
