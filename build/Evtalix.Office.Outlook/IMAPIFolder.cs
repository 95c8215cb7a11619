/*
 * Exposes the underlying Outlook interop MAPIFolder of an implementing object.
 */
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook
{
    public interface IMAPIFolder
    {
        MAPIFolder MAPIFolder { get; }
    }
}
