/*
 * Holds one changed field name and its text for a workflow event.
 */
namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    public class WorkflowPropertyChangeModel
    {
        public string Field { get; set; }
        public string Text { get; set; }    
    }
}
