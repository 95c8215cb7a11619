/*
 * Write-only repository contract: one asynchronous Update per entity, typed to an entity and its
 * adapter.
 */
using System.Threading.Tasks;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;

namespace Evtalix.Office.Outlook.Repositories
{
	public interface IOutlookWriteOnlyRepository<T, TAdapter> where T : EntityBase where TAdapter : IEntityAdapter
	{
		Task Update(T entity);
	}
}
