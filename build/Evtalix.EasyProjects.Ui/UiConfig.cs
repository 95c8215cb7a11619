/*
 * Holds one public static flag, ShowItemHeader, readable and writable anywhere.
 */
namespace Evtalix.EasyProjects.Ui
{
    public static class UiConfig
    {
        public static bool ShowItemHeader;
    }
}
