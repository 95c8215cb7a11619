using Evtalix.Model.Enums;

namespace Evtalix.Model
{
    // Reference for IUser on ResourceCapacityRow, TaskAssignation, UserCapacityCell, UserCommitmentCell, UserDayCapacity & LoadbalanceRow models
    public interface IUser
    {
        User User { get; set; }
        bool IsSelected { get; set; }
    }
}
