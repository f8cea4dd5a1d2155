using System;
using System.IO;
using BrineRex.Interfaces;
using SQLite;

namespace BrineRex.Droid.Helpers
{
    internal class SqliteService : ISqlite
    {
        private static string CreatePathToFile(string filename)
        {
            string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string path = Path.Combine(docsPath, filename);
            return path;
        }

        /// <summary>
        /// Opens PRINOZOStore.db in the app-data folder, creating it if missing. Each call returns
        /// a new connection for the caller to dispose. Returns null if opening throws.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "PRINOZOStore.db";
            var path = CreatePathToFile(sqliteFilename);
            try
            {
                return new SQLiteConnection(path);
            }
            catch
            {
                return null;
            }
        }
    }
}
