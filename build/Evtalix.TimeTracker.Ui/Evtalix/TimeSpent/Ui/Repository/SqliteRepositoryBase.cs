/*
 * Persists entities of one type T in a SQLite table, in a database file that defaults to
 * Data\store.db under the application data folder, or in memory when the path contains ":memory:".
 * The single-row operations and LoadAll go through ExecuteQuery, which opens a new connection per
 * call, makes sure the table exists, and creates the folder and file when they are missing.
 * StoreAll instead replaces the whole table with the given list, and ClearStorage drops the table.
 * No connection is kept between calls; the path and entity name are the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Model;
using NLog;
using SQLite;

namespace Evtalix.TimeSpent.Ui.Repository
{
    public class SqliteRepositoryBase<T> where T : EntityBase, new()
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private string databaseFilePath;
        private string entityName;

        /// <summary>
        /// Chains to the path constructor so both constructors set DatabaseFilePath and EntityName
        /// the same way.
        /// </summary>
        public SqliteRepositoryBase() : this(System.IO.Path.Combine(EvtalixApplication.GetCompanyAppDataFolder(), @"Data\store.db"))
        {
        }

        public SqliteRepositoryBase(string dbfile)
        {
            DatabaseFilePath = dbfile;
            // Defaults to the CLR name of T; here it is only used in log text, and the public
            // setter can change it.
            EntityName = typeof (T).Name;
            _logger.Debug(EntityName + "db located at {0}.", DatabaseFilePath);
        }

        public string DatabaseFilePath
        {
            get { return databaseFilePath; }
            private set { databaseFilePath = value; }
        }

        /// <summary>
        /// True for any path containing ":memory:", such as ":memory:" itself; such paths skip the
        /// file-existence checks and directory creation.
        /// </summary>
        protected bool _inMemory {get {
                return DatabaseFilePath.Contains(":memory:");
            }}

        public virtual string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        public async Task StoreAll(IList<T> entries)
        {
            _logger.Trace("Saving time entries to {0}...", DatabaseFilePath);
            if (!_inMemory)
            {
                var directoryName = System.IO.Path.GetDirectoryName(DatabaseFilePath);
                if (directoryName != null)
                    System.IO.Directory.CreateDirectory(directoryName);
            }
            // ReadWrite plus Create makes the file if it does not exist yet.
            var db = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
            // Creating, dropping and then creating again empties the table and rebuilds it from
            // T's current mapping, so after InsertAllAsync the table holds exactly the given
            // entries and all earlier rows are gone.
            await db.CreateTableAsync<T>().ConfigureAwait(false);
            await db.DropTableAsync<T>().ConfigureAwait(false);
            await db.CreateTableAsync<T>().ConfigureAwait(false);
            await db.InsertAllAsync(entries).ConfigureAwait(false);
        }

        public Task Update(T entry)
        {
            _logger.Trace("Updating time spent entry #{0}...", entry.Id);
            return ExecuteQuery(c => c.UpdateAsync(entry));
        }

        public Task Insert(T entry)
        {
            _logger.Trace("Inserting new time spent entry {0}...", entry);
            return ExecuteQuery(c => c.InsertAsync(entry));
        }

        public Task UpdateAll(IList<T> entries)
        {
            _logger.Trace("Updating {0} time spent entries...", entries.Count());
            return ExecuteQuery(c => c.UpdateAllAsync(entries));
        }

        public async Task<IList<T>> LoadAll()
        {
            var result = await ExecuteQuery(c => c.Table<T>().ToListAsync()).ConfigureAwait(false);
            _logger.Trace("{0} entries loaded.", result.Count);
            return result;
        }

        public async Task ClearStorage()
        {
            // Opens a connection only when there is something to drop, so clearing never creates a
            // missing database file.
            if (_inMemory || System.IO.File.Exists(DatabaseFilePath))
            {
                var db = new SQLiteAsyncConnection(DatabaseFilePath);
                await db.DropTableAsync<T>();
            }
            _logger.Trace("Time spent storage is cleared in db '{0}'.", DatabaseFilePath);
        }

        public Task Delete(T key)
        {
            _logger.Trace("Deleting entry {0}...", key);
            return ExecuteQuery(c => c.DeleteAsync(key));

        }

        /// <summary>
        /// Runs the query on a new connection after CreateTableAsync has ensured T's table exists,
        /// so a file first written for another entity type still gets this table; returns the
        /// query's result unchanged.
        /// </summary>
        protected async Task<TRet> ExecuteQuery<TRet>(Func<SQLiteAsyncConnection, Task<TRet>> query)
        {
            if (_inMemory || System.IO.File.Exists(DatabaseFilePath))
            {
                _logger.Trace("{0} loaded.", DatabaseFilePath);
                // Opened without Create because the file is known to exist on this branch.
                var db = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.ReadWrite);
                await db.CreateTableAsync<T>();
                var result = await query(db);
                return result;
            }
            _logger.Trace("{0} not found.", DatabaseFilePath);
            if (!_inMemory)
            {
                // GetDirectoryName returns null for a root path, in which case no folder is
                // created.
                var directoryName = System.IO.Path.GetDirectoryName(DatabaseFilePath);
                if (directoryName != null)
                    System.IO.Directory.CreateDirectory(directoryName);
            }
            var newdb = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
            await newdb.CreateTableAsync<T>();
            _logger.Trace("New db is initialized at {0}.", DatabaseFilePath);
            return await query(newdb);
        }
    }
}
