/*
 * Holds one account-level flag, CanCreateProjects, which defaults to false.
 */
namespace Evtalix.Model
{
    public class AccountPermisssion
    {
        public bool CanCreateProjects { get; set; }
    }
}
