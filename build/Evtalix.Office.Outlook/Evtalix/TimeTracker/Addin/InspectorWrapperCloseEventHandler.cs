/*
 * Delegate type for callbacks that receive an Outlook Inspector object.
 */
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.TimeTracker.Addin
{
    public delegate void InspectorWrapperCloseEventHandler(Inspector inspector);
}
