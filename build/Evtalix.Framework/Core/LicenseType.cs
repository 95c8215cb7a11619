/*
 * ExtraLicense reads Free, Trial and Limited; Free and Limited are read-only.
 */
namespace Evtalix.Framework.Core
{
    public enum LicenseType
    {
        Free,
        Trial,
        Limited,
        Professional,
        Enterprise
    }
}
