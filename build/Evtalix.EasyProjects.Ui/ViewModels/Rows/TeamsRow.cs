/*
 * Converts a team into its row subtype for grid binding by copying Id, Name and Users onto a new
 * instance.
 */
using Evtalix.Model;

namespace Evtalix.EasyProjects.Ui.ViewModels.Rows
{
    public class TeamsRow : Teams
    {
        public static TeamsRow MapRow(Teams team)
        {
            var result = new TeamsRow
            {
                Id = team.Id,
                Name = team.Name,
                Users = team.Users,
            };

            return result;
        }
    }
}
