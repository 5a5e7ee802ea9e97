/*
 * Stores file metadata and an auto-scan blacklist in a local SQLite database file, and runs
 * duplicate-file queries over that metadata. The constructor works out the file path, creates the
 * file if it is missing, opens one shared connection and makes sure both tables exist. Every data
 * method calls EstablishConnection first, which reopens the connection when it is not open. The
 * async writers take a one-slot semaphore, while the synchronous deletes and all the reads run
 * without it. The data methods catch and log their own exceptions, so a failed write shows up only
 * in the log and a failed query returns null.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using Dapper;
using FusionGlobal.Models;
using FusionMonitoring.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FusionMonitoring.Services
{
    /// <summary>
    /// Owns a single SQLiteConnection for the whole lifetime of the instance; disposing the
    /// instance closes that connection.
    /// </summary>
    public class StorageService : IDisposable
    {
        /// <summary>
        /// Takes the same last two parameters as the constructor, so the log and appInfo must be
        /// supplied by whatever creates the delegate.
        /// </summary>
        public delegate StorageService Factory(string databaseFileName, string? alternativePath = null);
        private readonly IAbLog? _log;
        private readonly string _databasePath;
        private SQLiteConnection? _connection;
        private bool _disposedValue;
        /// <summary>
        /// The initial and maximum counts are both 1, so only one of the async write methods can
        /// use the shared connection at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1, 1);
        public StorageService(IAbLog? log,AppInformation appInfo, string databaseFileName, string? alternativePath = null)
        {
            // A non-null alternativePath replaces the application's local app-data folder as the
            // folder that holds the database file.
            var path = alternativePath ?? ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
            _databasePath = Path.Combine(path, databaseFileName);
            _log = log;
            // The file is created before connecting, and the tables are created after connecting,
            // because CreateTable needs an open connection to run its statements.
            if (!File.Exists(_databasePath))
            {
                CreateNewDatabase();
            }
            ConnectToDatabase();
            CreateTable();
        }

        public void ConnectToDatabase()
        {
            try
            {
                // Version=3 selects the SQLite 3 file format.
                _connection = new SQLiteConnection($"Data Source={_databasePath};Version=3;");
                _connection.Open();
            }
            catch (Exception ex)
            {
                // If the constructor succeeds but Open throws, the field holds a connection that
                // is not open. EstablishConnection treats that as not open and tries again on the
                // next call.
                _log?.Error("Error in connecting to Database", ex);
            }
        }
        #region public methods
        public async Task AddOrUpdateAsync(FileMetaData metaData)
        {
            // The wait happens before the try block, so the Release in finally runs only after the
            // slot has actually been taken.
            await _semaphore.WaitAsync();
            try
            {
                EstablishConnection();
                // The statement-level OR REPLACE overrides the table's ON CONFLICT IGNORE. An
                // existing row with the same Name and Path is therefore deleted and replaced by
                // this one instead of being skipped.
                string query = @"INSERT OR REPLACE INTO FileMetaData (Name, Path, MonitorPath, RealSize, Hash, CreationTime, ModificationTime,LastAccessTime, AccessRightsHash) 
                                        VALUES (@Name, @Path, @MonitorPath, @RealSize, @Hash, @CreationTime, @ModificationTime,@LastAccessTime, @AccessRightsHash);";
                await _connection.ExecuteAsync(query, metaData);
            }
            catch (Exception ex)
            {
                _log?.Error("Error adding new record", ex);
            }
            finally { _semaphore.Release(); }
        }
        public async Task AddToBlacklistAsync(FileMetaData metaData)
        {
            await _semaphore.WaitAsync();
            try
            {
                EstablishConnection();
                // A plain INSERT falls back on the table's ON CONFLICT IGNORE. If Name and Path
                // are already in the blacklist, the new row is dropped silently and the stored
                // MonitorPath and Hash stay as they were.
                string query = @"INSERT INTO AutoScanBlacklist (Name, Path, MonitorPath, Hash) 
                                    VALUES (@Name, @Path, @MonitorPath, @Hash);";
                // Only the four blacklist columns are bound, taken from the metadata's properties
                // with the same names.
                await _connection.ExecuteAsync(query, new
                {
                    metaData.Name,
                    metaData.Path,
                    metaData.MonitorPath,
                    metaData.Hash
                });
            }
            catch (Exception ex)
            {
                _log?.Error("Error adding new record to AutoScan Blacklist", ex);
            }
            finally { _semaphore.Release(); }
        }
        public async Task AddBulkToBlacklistAsync(List<FileMetaData> fileMetaDataList)
        {
            await _semaphore.WaitAsync();
            try
            {
                EstablishConnection();
                // Each insert is its own statement with no transaction around it. An exception
                // ends the loop, so earlier items stay in the table and the remaining items are
                // never written.
                foreach (var metaData in fileMetaDataList)
                {
                    string query = @"INSERT INTO AutoScanBlacklist (Name, Path, MonitorPath, Hash) 
                                    VALUES (@Name, @Path, @MonitorPath, @Hash);";
                    await _connection.ExecuteAsync(query, new
                    {
                        metaData.Name,
                        metaData.Path,
                        metaData.MonitorPath,
                        metaData.Hash
                    });
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Error adding new record to AutoScan Blacklist", ex);
            }
            finally { _semaphore.Release(); }
        }


        /// <summary>
        /// Rows are matched on the old name and the hash only, not on Path, so every row with that
        /// name and hash is renamed, whatever folder it is in. If a renamed row would clash with an
        /// existing (Name, Path) pair, the table's IGNORE rule skips that row and leaves it
        /// unchanged.
        /// </summary>
        public async Task UpdateAsync(FileMetaData metaData, string OldName)
        {
            await _semaphore.WaitAsync();
            try
            {
                EstablishConnection();
                string query = @"UPDATE FileMetaData SET Name=@Name WHERE Name = @OldName AND Hash=@Hash;";
                await _connection.ExecuteAsync(query,
                    new
                    {
                        metaData.Name,
                        OldName,
                        metaData.Hash
                    });
            }
            catch (Exception ex)
            {
                _log?.Error("Error adding new record", ex);
            }
            finally { _semaphore.Release(); }
        }
        public async Task AddBulkAsync(IEnumerable<FileMetaData> metaDataList)
        {
            await _semaphore.WaitAsync();
            try
            {
                EstablishConnection();
                // Delete the existing records of the monitor path
                string deleteQuery = "DELETE FROM FileMetaData WHERE MonitorPath = @MonitorPath;";
                // Only rows of the first item's MonitorPath are cleared. Items under other monitor
                // paths are still inserted, but any of their existing (Name, Path) rows stay, and
                // the new rows are ignored. An empty list makes First() throw, which is logged,
                // and nothing is deleted. The delete runs inside the transaction, so it is rolled
                // back if the transaction cannot begin or commit.
                using (var transaction = _connection.BeginTransaction())
                {
                    // The delete and the inserts run synchronously on the shared connection, all
                    // inside the one transaction.
                    _connection.Execute(deleteQuery, new { MonitorPath = metaDataList.First().MonitorPath }, transaction);
                    foreach (var metaData in metaDataList)
                    {
                        // Each insert has its own try block, so one failing row is logged and
                        // skipped while the loop goes on and the rows around it are still
                        // committed.
                        try
                        {


                            // This is a plain INSERT, so the table's IGNORE rule applies. If two
                            // items in the list share a Name and Path, the first one is kept and
                            // the second is dropped.
                            string query = @"INSERT INTO FileMetaData (Name, Path, MonitorPath, RealSize, Hash, CreationTime, ModificationTime,LastAccessTime, AccessRightsHash) 
                                        VALUES (@Name, @Path, @MonitorPath, @RealSize, @Hash, @CreationTime, @ModificationTime,@LastAccessTime, @AccessRightsHash);";
                            _connection.Execute(query, metaData, transaction);
                        }
                        catch (Exception ex) { _log?.Error($"Error in bulk insert for metadata: {metaData.FullPath}", ex); }

                    }
                    // If an exception escapes before this line, the using block disposes the
                    // transaction without committing it, so neither the delete nor any of the
                    // inserts are kept.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Error in bulk insert", ex);
            }
            finally { _semaphore.Release(); }
        }


        /// <summary>
        /// Deletes only the row whose Name and Path both match exactly, using SQLite's default
        /// case-sensitive comparison. It does not take the semaphore.
        /// </summary>
        public void Delete(string fileName, string folderPath)
        {
            try
            {
                EstablishConnection();
                string query = "DELETE FROM FileMetaData WHERE Name = @Name AND Path = @Path;";
                _connection.Execute(query, new { Name = fileName, Path = folderPath });
            }
            catch (Exception ex)
            {
                _log?.Error("Error deleting record", ex);
            }
        }
        /// <summary>
        /// Uses an exact, case-sensitive match on both columns, unlike the blacklist lookups
        /// further down, which compare case-insensitively.
        /// </summary>
        public void DeleteFromBlacklist(string fileName, string folderPath)
        {
            try
            {
                EstablishConnection();
                string query = "DELETE FROM AutoScanBlacklist WHERE Name = @Name AND Path = @Path;";
                _connection.Execute(query, new { Name = fileName, Path = folderPath });
            }
            catch (Exception ex)
            {
                _log?.Error("Error deleting record from AutoScan Blacklist", ex);
            }
        }
        /// <summary>
        /// Removes every blacklist row and leaves FileMetaData untouched.
        /// </summary>
        public void DeleteAllBlacklist()
        {
            try
            {
                EstablishConnection();
                string query = "DELETE FROM AutoScanBlacklist";
                _connection.Execute(query);
            }
            catch (Exception ex)
            {
                _log?.Error("Error deleting record from AutoScan Blacklist", ex);
            }
        }
        /// <summary>
        /// Matches Path exactly, so rows whose Path is a subfolder of folderPath have a different
        /// value and are not deleted.
        /// </summary>
        public void DeleteFolder(string folderPath)
        {
            try
            {
                EstablishConnection();
                string query = "DELETE FROM FileMetaData WHERE Path = @Path;";
                _connection.Execute(query, new { Path = folderPath });
            }
            catch (Exception ex)
            {
                _log?.Error("Error deleting folder", ex);
            }
        }

        /// <summary>
        /// Groups rows from all monitor paths together. GROUP BY treats NULLs as equal, so files
        /// that have no hash but the same size and rights hash also form a group here. The
        /// in-folder query below filters those rows out. A query that finds no groups returns an
        /// empty list, and only an error returns null.
        /// </summary>
        public List<AutoScanDuplicate>? FindDuplicatesInAllFolders()
        {
            try
            {
                EstablishConnection();
                // Identify duplicate groups based on (Hash, RealSize, AccessRightsHash)
                var query = @"SELECT  Hash, RealSize, AccessRightsHash, COUNT(*) FROM FileMetaData GROUP BY  Hash, RealSize, AccessRightsHash HAVING COUNT(*) > 1;";
                return _connection.Query<AutoScanDuplicate>(query).ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding duplicates", ex);
                return null;
            }
        }
        /// <summary>
        /// Returns every column of the rows directly in folderPath, or an empty list when none
        /// match.
        /// </summary>
        public List<FileMetaData>? GetFilesFromFolder(string folderPath)
        {
            try
            {
                EstablishConnection();
                string query = "SELECT Name,Path,MonitorPath,RealSize,Hash,CreationTime,ModificationTime,LastAccessTime,AccessRightsHash FROM FileMetaData WHERE Path = @Path;";
                return _connection.Query<FileMetaData>(query, new { Path = folderPath }).ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding Files", ex);
                return null;
            }
        }
        /// <summary>
        /// COLLATE NOCASE here applies only to the Name comparison, so Path must still match case
        /// for case. Properties not selected, such as RealSize, keep their default values.
        /// FirstOrDefault returns null when no row matches.
        /// </summary>
        public FileMetaData? GetBlacklistFile(string fileName,string folderPath)
        {
            try
            {
                EstablishConnection();
                string query = "SELECT Name,Path,MonitorPath,Hash FROM AutoScanBlacklist WHERE Path = @Path AND Name = @Name COLLATE NOCASE;";
                return _connection.Query<FileMetaData>(query, new { Path = folderPath, Name=fileName }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding Blacllist Files", ex);
                return null;
            }
        }
        /// <summary>
        /// Here COLLATE NOCASE applies to the Path comparison. SQLite's NOCASE folds only ASCII
        /// letters.
        /// </summary>
        public List<FileMetaData>? GetBlacklistFiles(string folderPath)
        {
            try
            {
                EstablishConnection();
                string query = "SELECT Name,Path,MonitorPath,Hash FROM AutoScanBlacklist WHERE Path = @Path COLLATE NOCASE;";
                return _connection.Query<FileMetaData>(query, new { Path = folderPath}).ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding Blacllist Files", ex);
                return null;
            }
        }
        public List<FileMetaData>? GetAllBlacklistFiles()
        {
            try
            {
                EstablishConnection();
                string query = "SELECT Name,Path,MonitorPath,Hash FROM AutoScanBlacklist";
                return _connection.Query<FileMetaData>(query).ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding Blacllist Files", ex);
                return null;
            }
        }
        /// <summary>
        /// Finds the rows under one monitor path that have exactly the given size, for example as
        /// candidates before comparing hashes.
        /// </summary>
        public List<FileMetaData>? GetFilesFromMonitorFolderBySize(string monitorPath,long realSize)
        {
            try
            {
                EstablishConnection();
                string query = "SELECT Name,Path,MonitorPath,RealSize,Hash,CreationTime,ModificationTime,LastAccessTime,AccessRightsHash FROM FileMetaData WHERE MonitorPath = @MonitorPath AND RealSize = @RealSize;";
                return _connection.Query<FileMetaData>(query, new { MonitorPath = monitorPath,RealSize=realSize }).ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding Files", ex);
                return null;
            }
        }
        public async Task<List<AutoScanDuplicate>?> FindDuplicatesInFolderAsync(string monitorPath)
        {
            try
            {
                EstablishConnection();
                // Each window partition is one group of files that share MonitorPath, size, hash
                // and rights hash. The outer filter keeps every member of a group with more than
                // one file, so a pair of identical files returns both rows. Rows with a null Hash
                // or AccessRightsHash are excluded. FilePath joins Path and Name with no separator
                // added. GroupId joins the four key values, so monitor path C:\M, size 10, hash ab
                // and rights hash cd give the ID C:\M10abcd.
                var query = @"WITH RankedData AS (
                SELECT 
                    Name,
                    Path,
                    MonitorPath,
                    RealSize as Size,
                    Hash,
                    AccessRightsHash,
                    ROW_NUMBER() OVER(PARTITION BY MonitorPath, RealSize, Hash, AccessRightsHash ORDER BY Name) as RowNum,
                    COUNT(*) OVER(PARTITION BY MonitorPath, RealSize, Hash, AccessRightsHash) as count
                FROM FileMetaData
                WHERE MonitorPath = @MonitorPath AND Hash IS NOT null AND AccessRightsHash IS NOT null
            )
            SELECT 
                Name,
                Path,
                (Path || Name) as FilePath,
                MonitorPath,
                Size,
                Hash,
                AccessRightsHash,
                (MonitorPath || Size || Hash || AccessRightsHash) as GroupId,
                'true' as IsSelected
            FROM RankedData
            WHERE count > 1";
                var duplicates = await _connection.QueryAsync<AutoScanDuplicate>(query, new { MonitorPath = monitorPath});
                return duplicates.ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding duplicates", ex);
                return null;
            }
        }
        /// <summary>
        /// The inner WHERE narrows the rows to exactly one group, so the window count is the number
        /// of matching rows. With one match the count is 1 and the result is an empty list; with
        /// three matches all three rows come back.
        /// </summary>
        public async Task<List<FileMetaData>?> FindDuplicatesAsync(string monitorPath, string hash, long realSize, string accessRightsHash)
        {
            try
            {
                EstablishConnection();
                var selectQuery = @"
            SELECT Name, Path,MonitorPath, RealSize, Hash, AccessRightsHash
            FROM (
                SELECT  Name,Path,MonitorPath, RealSize, Hash, AccessRightsHash,
                COUNT(*) OVER(PARTITION BY MonitorPath, RealSize,Hash, AccessRightsHash) as count
                FROM FileMetaData
                WHERE MonitorPath = @MonitorPath AND Hash = @Hash AND RealSize = @RealSize AND AccessRightsHash = @AccessRightsHash
            ) 
            WHERE count > 1";
                var duplicates = await _connection.QueryAsync<FileMetaData>(selectQuery, new { MonitorPath = monitorPath, Hash = hash, RealSize = realSize, AccessRightsHash=accessRightsHash });
                return duplicates.ToList();
            }
            catch (Exception ex)
            {
                _log?.Error("Error in finding duplicates", ex);
                return null;
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// CreateFile writes an empty database file. If it fails, the error is logged and the
        /// constructor still goes on to connect.
        /// </summary>
        private void CreateNewDatabase()
        {
            try
            {
                SQLiteConnection.CreateFile(_databasePath);
            }
            catch (Exception ex)
            {
                _log?.Error("Error in creating new Database", ex);
            }
        }
        /// <summary>
        /// Every data method calls this first, so a connection that was never opened, or is no
        /// longer open, is opened again before use.
        /// </summary>
        private void EstablishConnection()
        {
            if (_connection == null || _connection.State != ConnectionState.Open)
            {
                ConnectToDatabase();
            }
        }

                private void CreateTable()
        {
                    // The table has no primary key. UNIQUE(Name, Path) with ON CONFLICT IGNORE
                    // makes plain inserts skip a pair that is already stored. The three timestamps
                    // are stored as TEXT.
                    string query = @"CREATE TABLE IF NOT EXISTS FileMetaData (
                                Name TEXT,
                                Path TEXT,
                                MonitorPath TEXT,
                                RealSize INTEGER,
                                Hash TEXT,
                                CreationTime TEXT,
                                ModificationTime TEXT,
                                LastAccessTime TEXT,
                                AccessRightsHash TEXT,
                                UNIQUE(Name, Path) ON CONFLICT IGNORE
                            ); ";
                    // The blacklist table uses the same uniqueness rule. Both CREATE statements
                    // are joined into one string and run in a single Execute call.
                    query += @"CREATE TABLE IF NOT EXISTS AutoScanBlacklist (
                                Name TEXT,
                                Path TEXT,
                                MonitorPath TEXT,
                                Hash TEXT,
                                UNIQUE(Name, Path) ON CONFLICT IGNORE
                            );";
                    try
                    {
                EstablishConnection();
                        _connection.Execute(query);
                    }
                    catch (Exception ex)
                    {
                        _log?.Error("Error in creating table", ex);
                    }
        }
        #endregion

        /// <summary>
        /// The connection is closed only when Dispose is called explicitly, and the flag makes any
        /// later Dispose call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _connection.Close();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
