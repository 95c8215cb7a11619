namespace Evtalix.EasyProjects.Client.EasyProjectsServiceReference
{
    /// <summary>
    /// The service reference's project type; EpResourceNameConvention maps it to myprojects. No
    /// caller reads a member beyond those of Model.Project.
    /// </summary>
    public class MyProject : Model.Project
    {
    }

    /// <summary>
    /// The service reference's calendar event; EpResourceNameConvention maps it to calendar.
    /// </summary>
    public class CalendarEvent : Model.Event
    {
    }
}
