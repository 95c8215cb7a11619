/*
 * Pairs a user id with an invited flag; the parameterless constructor leaves them at zero and
 * false.
 */
namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    public class NewApproverModel
    {
        public NewApproverModel()
        {
        }

        public NewApproverModel(int userId, bool isInvited)
        {
            this.UserId = userId;
            this.IsInvited = isInvited;
        }
    
        public int UserId { get; set; }
        public bool IsInvited { get; set; }
    }
}
