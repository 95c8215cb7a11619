/*
 * Task detail tab contract for adding attachments from files, clearing pre-added ones, and saving
 * them all with a string result.
 */
namespace Evtalix.EasyProjects.Ui.ViewModels.TaskView
{
    public interface IAttachmentContainerTabViewModel : ITaskDetailsTabViewModel
    {
        void AddAttachmentFromFile(string filename);
        void ClearPreAddedAttachments();
        string SaveAll();
    }
}
