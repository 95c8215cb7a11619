/*
 * Empty class with no members or behavior of its own.
 */
namespace Evtalix.Office.Outlook
{
    public class EvtalixEasyProjectsUiAssemblyMarker
    {
    }
}
