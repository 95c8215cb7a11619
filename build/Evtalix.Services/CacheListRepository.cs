/*
 * Stores entities of type T in a SQLite cache database of their own and reads them back by id, by
 * name or as a count. Under a unit test runner the database goes to a temporary file. Otherwise it
 * goes to a "cache-" file named after the entity, in the Data folder under the application data
 * folder. Every query runs through the base class's ExecuteQuery.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Model.Base;
using Evtalix.TimeTracker.Ui.Repository;
using NLog;

namespace Evtalix.Services
{
	public class CacheListRepository<T> : SqliteRepositoryBase<T> where T : EntityBase, IHasLastModificationDate, new()
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		protected override bool SkipBackupOnDrop => true;

		public CacheListRepository() : base(EvtalixApplication.InUnitTestRunner ? Path.Combine(Path.GetTempFileName()) : Path.Combine(EvtalixApplication.GetCompanyAppDataFolder(), @"Data\cache-" + EntityName + ".db"))
		{
		}

		public async Task<T> GetById(string id)
		{
			return await ExecuteQuery(c => c.FindAsync<T>(x => x.Id == id));
		}

		public async Task<List<T>> FindByName(string name)
		{
			// Names are matched by exact equality, so every cached entity with that name is
			// returned in the list.
			return await ExecuteQuery(c => c.Table<T>().Where(x => x.Name == name).ToListAsync()).ConfigureAwait(false);
		}

		public async Task<int> Count()
		{
			return await ExecuteQuery(c => c.Table<T>().CountAsync()).ConfigureAwait(false);
		}
	}
}
