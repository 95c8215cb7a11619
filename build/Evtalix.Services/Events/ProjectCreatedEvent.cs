namespace Evtalix.Services.Events
{
    /// <summary>
    /// A project was created on the server; Outlook makes its folder.
    /// </summary>
    public class ProjectCreatedEvent
    {
        public int ProjectId { get; set; }

        public string ProjectName { get; set; }
    }
}
