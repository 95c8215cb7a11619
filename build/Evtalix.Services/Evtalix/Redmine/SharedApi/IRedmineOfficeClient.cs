/*
 * Single-call contract that asynchronously supplies a RedmineOffice instance.
 */
using System.Threading.Tasks;

namespace Evtalix.Redmine.SharedApi
{
    public interface IRedmineOfficeClient
    {
        Task<RedmineOffice> GetRedmineOffice();
    }
}
