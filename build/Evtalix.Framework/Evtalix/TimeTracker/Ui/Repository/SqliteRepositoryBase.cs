/*
 * Stores entities of one type T in their own SQLite table through sqlite-net's async API, in a
 * database file named after the application's major and minor version. The connection is opened
 * lazily: every public operation goes through ExecuteQuery, which calls InitializeConnection,
 * which runs CreateConnection once under a semaphore and caches the result. For a file database, a
 * table that fails to create or migrate is backed up, dropped and recreated. Each public method
 * wraps a single sqlite-net call, except StoreAll and ClearStorage, which rebuild the table.
 */
using NLog;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.TimeTracker.Ui.Repository
{
    public class SqliteRepositoryBase<T> where T : new()
    {
        /// <summary>
        /// Created on first use and shared by every later query on this instance; no code here
        /// closes it.
        /// </summary>
        private SQLiteAsyncConnection _connection;
        /// <summary>
        /// Subclasses return true to skip the file copy before the table is dropped in
        /// CreateConnection.
        /// </summary>
        protected virtual bool SkipBackupOnDrop => false;

        public static string DatabaseVersion
        {
            get
            {
                var ver = EvtalixApplication.GetVersion();
                // Application version 2.5.3 gives "2-5", so the default file is store-2-5.db; a
                // new major or minor version opens a new file, while a patch release reuses the
                // old one.
                return $"{ver.Major}-{ver.Minor}";
            }
        }

        public string DatabaseFilePath { get; private set; }

        /// <summary>
        /// Static fields in a generic class are separate for each closed type, so each T gets its
        /// own logger, named with T's simple name.
        /// </summary>
        private static readonly NLog.ILogger _logger = LogManager.GetLogger($"SqliteRepositoryBase<{typeof(T).Name}>");
        protected static readonly string EntityName = typeof(T).Name;
        /// <summary>
        /// In-memory paths skip directory creation and the backup-and-rebuild recovery in
        /// CreateConnection.
        /// </summary>
        protected bool InMemory => DatabaseFilePath.Contains(":memory:") || DatabaseFilePath == string.Empty;

        #region Constructor 


        /// <summary>
        /// The backslash in the relative path assumes Windows path separators.
        /// </summary>
        public SqliteRepositoryBase() : this(Path.Combine(EvtalixApplication.GetCompanyAppDataFolder(), $"Data\\store-{DatabaseVersion}.db"))
        {
        }

        /// <summary>
        /// A count of one makes this an async lock, so only one caller at a time can run
        /// CreateConnection.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _connectionInitLock = new System.Threading.SemaphoreSlim(1);
        public SqliteRepositoryBase(string dbfile)
        {
            DatabaseFilePath = dbfile;
        }

        protected async Task<SQLiteAsyncConnection> InitializeConnection()
        {
            // Fast path without the lock; the same check repeated inside the lock lets a caller
            // that waited behind the creator reuse its connection instead of opening a second one.
            if (_connection != null)
                return _connection;

            await _connectionInitLock.WaitAsync();

            try
            {
	            if (_connection != null) return _connection;

	            _connection = await CreateConnection();
	            return _connection;

            }
            finally
            {
                // Released in finally, so a throw from CreateConnection does not block later
                // callers; _connection stays null and the next call tries again.
                _connectionInitLock.Release();
            }
        }

        private async Task<SQLiteAsyncConnection> CreateConnection()
        {
            _logger.Info(EntityName + " database located at {0}.", DatabaseFilePath);

            if (InMemory)
            {
                // In-memory databases store DateTime values as text (storeDateTimeAsTicks false),
                // while file databases below store ticks.
                var connection = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite, storeDateTimeAsTicks: false);
                await connection.CreateTableAsync<T>();
                return connection;
            }

            string directory = Path.GetDirectoryName(DatabaseFilePath);
            // GetDirectoryName returns null for a root path; CreateDirectory does nothing when the
            // folder already exists.
            if (directory != null) Directory.CreateDirectory(directory);

            if (File.Exists(DatabaseFilePath) == false)
                _logger.Info("{0} not found. New database will be created.", DatabaseFilePath);

            var conn = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite, storeDateTimeAsTicks: true);

            try
            {
                // sqlite-net's CreateTableAsync creates the table or adds missing columns to it; a
                // failure here is what leads to the recovery below.
                await conn.CreateTableAsync<T>();
                return conn;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error while loading database at " + DatabaseFilePath);
            }

            // Reached only when CreateTableAsync failed. The table is then dropped and recreated,
            // so its existing rows are lost; the file copy is the only way back, and a failed copy
            // is rethrown before the drop.
            Backup(DatabaseFilePath);

            // Drop and create run on the same connection; if they throw, the exception leaves
            // CreateConnection and _connection stays null.
            await conn.DropTableAsync<T>();
            await conn.CreateTableAsync<T>();
            _logger.Info("Storage is cleared in database '{0}'.", DatabaseFilePath);

            return conn;
        }


        /// <summary>
        /// Copies the database beside itself with a minute timestamp, e.g. store-2-5.db becomes
        /// store-2-5_&lt;yyyy-MM-dd_HH.mm&gt;.db.
        /// </summary>
        private void Backup(string filePath)
        {
            try
            {
                // The early return still sits inside the try; only a failed copy stops the rebuild
                // that follows.
                if (SkipBackupOnDrop) return;

                if (File.Exists(filePath) == false)
                {
                    _logger.Debug("Database file to backup not exists at path " + filePath);
                    return;
                }

                // Named to the minute; a second backup in the same minute makes File.Copy throw,
                // and that is logged and rethrown.
                var backupName = $"{Path.GetFileNameWithoutExtension(filePath)}_{DateTime.Now:yyyy-MM-dd_HH.mm}{Path.GetExtension(filePath)}";
                var backupPath = Path.Combine(Path.GetDirectoryName(filePath), backupName);

                _logger.Debug("Making database backup to {0}...", backupPath);

                File.Copy(DatabaseFilePath, backupPath);

                _logger.Info("Backup successfully created at {0}.", backupPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error backuping db file.");
                throw;
            }
        }
        #endregion



        #region Getters/Setters

        /// <summary>
        /// Replaces the whole table with entries: it drops and recreates the table, then inserts.
        /// The steps are separate statements, so a failure during the insert leaves the table
        /// empty.
        /// </summary>
        public async Task StoreAll(IList<T> entries)
        {
            _logger.Trace("Saving " + EntityName + "'s to " + DatabaseFilePath + "...");

            // ConfigureAwait(false) lets the remaining steps continue on a pool thread instead of
            // the caller's synchronization context.
            await ExecuteQuery(c => c.CreateTableAsync<T>()).ConfigureAwait(false);
            await ExecuteQuery(c => c.DropTableAsync<T>()).ConfigureAwait(false);
            await ExecuteQuery(c => c.CreateTableAsync<T>()).ConfigureAwait(false);

            await ExecuteQuery(c => c.InsertAllAsync(entries)).ConfigureAwait(false);
        }

        /// <summary>
        /// Update, Insert and Delete use T's mapped primary key to find or write the row.
        /// </summary>
        public Task Update(T entry) => ExecuteQuery(c => c.UpdateAsync(entry));

        public Task Insert(T entry) => ExecuteQuery(c => c.InsertAsync(entry));

        public Task InsertAll(IList<T> entries)
        {
            _logger.Trace($"Inserting new  {entries.Count} {EntityName}'s...");
            return ExecuteQuery(c => c.InsertAllAsync(entries));
        }

        public Task UpdateAll(IList<T> entries)
        {
            _logger.Trace($"Updating {entries.Count} {EntityName}'s...");
            return ExecuteQuery(c => c.UpdateAllAsync(entries));
        }

        /// <summary>
        /// sqlite-net's GetAsync throws when no row matches the predicate.
        /// </summary>
        public Task<T> Get(Expression<Func<T, bool>> predicate) => ExecuteQuery(c => c.GetAsync(predicate));
        public async Task<IList<T>> LoadAll()
        {
            var result = await ExecuteQuery(c => c.Table<T>().ToListAsync()).ConfigureAwait(false);
            _logger.Trace("{0} entries loaded.", result.Count);
            return result;
        }

        public Task Delete(T key)
        {
            _logger.Trace("Deleting entry {0}...", key);
            return ExecuteQuery(c => c.DeleteAsync(key));
        }

        public Task ClearStorage()
        {
            // Returns true only because ExecuteQuery needs a result type; unlike the recovery
            // path, no backup is made.
            return ExecuteQuery(async c =>
            {
                await c.DropTableAsync<T>();
                await c.CreateTableAsync<T>();
                _logger.Trace("Storage is cleared in database '{0}'.", DatabaseFilePath);
                return true;
            });
        }

        #endregion

        /// <summary>
        /// Because every operation comes through here, the first call of any kind opens the
        /// connection and creates the table.
        /// </summary>
        protected async Task<TRet> ExecuteQuery<TRet>(Func<SQLiteAsyncConnection, Task<TRet>> query)
        {
            var conn = await InitializeConnection();
            return await query(conn);
        }
    }
}
