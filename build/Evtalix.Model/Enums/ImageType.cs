/*
 * Enumerates image kinds; values are implicit, so Avatar is zero and Color is ten.
 */
namespace Evtalix.Model.Enums
{
    public enum ImageType
    {
        Avatar,
        TempFile,
        HomePageBtn,
        Progress,
        ProjectStatusIcon,
        TaskStatusIcon,
        TimelinessIcon,
        PortfolioStatusIcon,
        Workload,
        Health,
        Color,
    }
}
