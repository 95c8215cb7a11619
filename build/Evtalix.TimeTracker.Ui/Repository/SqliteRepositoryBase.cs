/*
 * Stores objects of one type T in a single SQLite table, through a connection that is opened the
 * first time any operation needs it. Each public operation goes through ExecuteQuery, which gets
 * the one shared connection from InitializeConnection. Creating the connection also creates the
 * table. If that step fails for a file on disk, the file is backed up and the table is dropped and
 * recreated empty. StoreAll replaces the whole table inside one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Framework;
using NLog;
using SQLite;

namespace Evtalix.TimeTracker.Ui.Repository
{
    /// <summary>
    /// T needs a parameterless constructor because sqlite-net builds a new T for each row it reads.
    /// </summary>
    public class SqliteRepositoryBase<T> where T : new()
    {
        /// <summary>
        /// With a count of 1 this works as an async mutex, so only one caller at a time can create
        /// the connection. The lock belongs to the instance, so two repositories give two separate
        /// connections.
        /// </summary>
        private readonly SemaphoreSlim _connectionInitLock = new SemaphoreSlim(1);

        private SQLiteAsyncConnection _connection;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only the major and minor parts of the version are used, so version 1.4.2 gives "1-4".
        /// Builds that differ only in build or revision share a file, while a minor bump starts a
        /// new, empty file.
        /// </summary>
        public static string DatabaseVersion
        {
            get
            {
                Version ver = EvtalixApplication.GetVersion();
                return string.Format("{0}-{1}", ver.Major, ver.Minor);
            }
        }

        public string DatabaseFilePath { get; private set; }

        protected bool InMemory
        {
            // This is a substring test, so any path that contains ":memory:" takes the in-memory
            // branch.
            get { return DatabaseFilePath.Contains(":memory:"); }
        }
    

        public SqliteRepositoryBase()
            : this(Path.Combine(EvtalixApplication.GetCompanyAppDataFolder(), String.Format(@"Data\store-{0}.db", DatabaseVersion)))
        {
        }

        public SqliteRepositoryBase(string dbfile)
        {
            DatabaseFilePath = dbfile;
            EntityName = typeof (T).Name;

            _logger.Info(EntityName + "database located at {0}.", DatabaseFilePath);
        }

        // Create db connection lazily
        protected async Task<SQLiteAsyncConnection> InitializeConnection()
        {
            // Fast path with no lock, used once the connection exists.
            if (_connection != null) return _connection;
            
            await _connectionInitLock.WaitAsync();

            try
            {
                // Checked again after the wait, because another caller may have created the
                // connection while this one was waiting.
                if (_connection != null) return _connection;
                return _connection = await CreateConnection();
            }
            finally
            {
                // Releasing in finally means a failed CreateConnection does not leave the lock
                // held. _connection stays null, so the next call tries again.
                _connectionInitLock.Release();
            }
        }

        private async Task<SQLiteAsyncConnection> CreateConnection()
        {
            SQLiteAsyncConnection connection;

            if (InMemory)
            {
                // use InMemory for testing only
                var conn = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite, false);
                // The in-memory path has no reset on failure, so an error here goes straight to
                // the caller.
                await conn.CreateTableAsync<T>();
                return conn;
            }

            var directory = Path.GetDirectoryName(DatabaseFilePath);
            // ReSharper disable once AssignNullToNotNullAttribute
            if (directory != null) Directory.CreateDirectory(directory);

            if (!File.Exists(DatabaseFilePath))
            {
                _logger.Debug("{0} not found. New database will be created.", DatabaseFilePath);
            }

            // The last argument turns off storing DateTime as ticks, so sqlite-net stores dates as
            // text.
            connection = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite, false);

            try
            {
                // sqlite-net creates the table, or adds missing columns to an existing one. Any
                // failure here leads to the reset below.
                await connection.CreateTableAsync<T>();
                return connection;
            }
            catch (Exception e)
            {
                // just reset storage when error
                _logger.Error(e, String.Format("An error while loading database at {0}", DatabaseFilePath));
            }

            // Reached only when creating the table threw. The file is copied before the table is
            // dropped, so the old contents survive the reset. If the copy fails, the error is
            // logged and rethrown, and the table is not dropped.
            Backup(DatabaseFilePath);
            // Every row is lost from the live table. A backup exists only if the file already
            // existed.
            await connection.DropTableAsync<T>();
            await connection.CreateTableAsync<T>();
            _logger.Trace("Storage is cleared in database '{0}'.", DatabaseFilePath);
            return connection;
        }

        private void Backup(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    _logger.Debug(String.Format("Database file to backup not exists at path {0}", filePath));
                    return;
                }
                // The backup name carries the date and a 24-hour clock time to the minute, for
                // example store-1-4.db becomes store-1-4_2020-03-05_14.15.db. A second backup in
                // the same minute makes File.Copy throw. The catch below logs and rethrows that, and no copy is made.
                string backupfilename = string.Format("{0}_{1:yyyy-MM-dd_HH.mm}{2}", Path.GetFileNameWithoutExtension(filePath), DateTime.Now, Path.GetExtension(filePath));
                // ReSharper disable once AssignNullToNotNullAttribute
                string backupdbpath = Path.Combine(Path.GetDirectoryName(filePath), backupfilename);

                _logger.Debug("Making database backup to {0}...", backupdbpath);
                File.Copy(DatabaseFilePath, backupdbpath);
                _logger.Info("Backup successfully created at {0}.", backupdbpath);
            }
            catch (Exception e)
            {
                _logger.Error(e, "An error backuping db file.");
                throw;
            }
        }

        // Save all memory entries in storage
        public async Task StoreAll(IList<T> entries)
        {
            _logger.Trace("Saving time entries to {0}...", DatabaseFilePath);
            // Makes sure the connection and table exist before the transaction begins.
            await ExecuteQuery(c => c.CreateTableAsync<T>()).ConfigureAwait(false);
            var conn = await InitializeConnection().ConfigureAwait(false);
            // Dropping, recreating and inserting run in one transaction, so a failure rolls back
            // to the old rows. An empty list leaves an empty table.
            await conn.RunInTransactionAsync(tran =>
            {
                tran.DropTable<T>();
                tran.CreateTable<T>();
                tran.InsertAll(entries);
            }).ConfigureAwait(false);
        }

        public virtual string EntityName { get; set; }

        // Update single database model
        public Task Update(T entry)
        {
            _logger.Trace("Updating time spent entry {0}...", entry);
            // sqlite-net finds the row by T's primary key.
            return ExecuteQuery(c => c.UpdateAsync(entry));
        }

        // Insert single database model
        public Task Insert(T entry)
        {
            _logger.Trace("Inserting new time spent entry {0}...", entry);
            return ExecuteQuery(c => c.InsertAsync(entry));
        }

        // Update all database models
        public Task UpdateAll(IList<T> entries)
        {
            _logger.Trace("Updating {0} time spent entries...", entries.Count());
            return ExecuteQuery(c => c.UpdateAllAsync(entries));
        }

        // Load database
        public async Task<IList<T>> LoadAll()
        {
            var entries = await ExecuteQuery(c => c.Table<T>().ToListAsync()).ConfigureAwait(false);
            _logger.Trace("{0} entries loaded.", entries.Count);
            return entries;
        }

        public Task Delete(T key)
        {
            _logger.Trace("Deleting entry {0}...", key);
            // Deletes the row whose primary key matches the one in key.
            return ExecuteQuery(c => c.DeleteAsync(key));
        }

        public Task ClearStorage()
        {
            // Returning true lets the lambda fit ExecuteQuery's Func<..., Task<TRet>>. Unlike
            // StoreAll, the drop and create here are not in a transaction.
            return ExecuteQuery(async x =>
            {
                await x.DropTableAsync<T>();
                await x.CreateTableAsync<T>();
                _logger.Trace("Storage is cleared in database '{0}'.", DatabaseFilePath);

                return true;
            });
        }

        /// <summary>
        /// Nothing is caught here, so query errors reach the caller. The connection is kept for the
        /// life of the repository and is never closed here.
        /// </summary>
        protected async Task<TRet> ExecuteQuery<TRet>(Func<SQLiteAsyncConnection, Task<TRet>> query)
        {
            SQLiteAsyncConnection conn = await InitializeConnection();
            var result = await query(conn);
            return result;
        }
    }
}
