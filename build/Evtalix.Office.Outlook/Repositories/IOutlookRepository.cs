/*
 * Adds delete, asynchronous listing and lookups to Update. Lookups return sequences, so zero or
 * several adapters may match one id or entity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Model.Adapters;
using Evtalix.Model.Base;
using Evtalix.Office.Common.Wrappers;

namespace Evtalix.Office.Outlook.Repositories
{
	public interface IOutlookRepository<T, TAdapter> : IOutlookWriteOnlyRepository<T, TAdapter>
		where T : EntityBase where TAdapter : IEntityAdapter
	{
		Task Delete(int id);

		Task<IList<EntryWrapper>> AllAsync();

		IEnumerable<TAdapter> Get(int id);

		IEnumerable<TAdapter> Get(T entity);
	}
}
