/*
 * Lookup of users fetched from the account information on each bind, with no filter and no cache
 * of its own to invalidate, so ClearCache only runs the base refresh.
 */
using Evtalix.Framework;
using Evtalix.Model;

using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.LookUps
{
    public class UserLookUp : LookUpBase<User>
    {
        public override Task<IList<User>> FetchLookupData()
        {
            return Ui.AccountInfo.GetUsers();
        }

        public override async Task ClearCache()
        {
            await base.ClearCache();
        }
    }
}
