/*
 * Wraps an async SQLite connection for the Config table, creating that table when constructed and
 * offering insert, update, delete, clear, drop and query calls on it.
 */
using AppMapDFv2.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppMapDFv2.Data
{
    public class DataAccess
    {
        public readonly SQLite.SQLiteAsyncConnection database;

        //Construtor
        public DataAccess(string dbPath)
        {
            database = new SQLite.SQLiteAsyncConnection(dbPath);
            // Wait blocks until the table exists, so later calls can rely on it.
            database.CreateTableAsync<Config>().Wait();
        }

        public void Truncate()
        {
            this.database.ExecuteAsync("DELETE FROM Config");
        }

        public void RestoreAll()
        {
            this.database.DropTableAsync<Config>();
        }

        public void InsertConfig(Config config)
        {
            this.database.InsertAsync(config);
        }

        public void UpdateConfig(Config config)
        {
            this.database.UpdateAsync(config);
        }

        public void DeleteConfig(Config config)
        {
            this.database.DeleteAsync(config);
        }

        public Task<Config> GetConfigMyApp(int nID)
        {
            // Completes with null when no row has that ID.
            return this.database.Table<Config>().Where(c => c._nID == nID).FirstOrDefaultAsync();
        }

        public List<Config> GetConfigMyApps()
        {
            // Rows come back in ascending ID order, and Result blocks the caller until they are
            // loaded.
            return this.database.Table<Config>().OrderBy(c => c._nID).ToListAsync().Result;
        }

        public void Dispose()
        {
            this.database.CloseAsync();
        }

    }
}
