/*
 * Sparse codes: only 1, 5 and 9 name a project state.
 */
namespace Evtalix.Redmine.ClientModel
{
    public enum ProjectStatus
    {
        Active = 1,
        Closed = 5,
        Archived = 9
    }
}
