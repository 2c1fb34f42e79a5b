using System;
using System.Data.SQLite;
using System.IO;
using Jp.Zendebex.Client.Core;
using Xunit;

// The tests share this process's Core, its data folder and its databases, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestSupport
    {
        public static InstanceManager Core
        {
            get { return InstanceManager.Instance; }
        }

        /// <summary>
        /// Starts a test on fresh databases and an empty config.json.
        /// </summary>
        public static void ResetData()
        {
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(Core.CurrentDatabasePath)) Directory.Delete(Core.CurrentDatabasePath, true);
            File.Delete(Path.Combine(Core.BasePath, "config.json"));
            Core.Transfer.PrepareSchema();
        }

        /// <summary>
        /// The first column of the first row of a query on master.db or transaction.db.
        /// </summary>
        public static object Scalar(string database, string sql)
        {
            using (var connection = new SQLiteConnection("data source=" + Path.Combine(Core.CurrentDatabasePath, database)))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }

        // The WebDAV node started by stubs/webdav/start.sh with its defaults.
        public static readonly string WebDavUrl = Setting("WEBDAV_URL", "http://127.0.0.1:18081/dav");
        public static readonly string WebDavUser = Setting("WEBDAV_USER", "user");
        public static readonly string WebDavPassword = Setting("WEBDAV_PASSWORD", "password");
        public static readonly string WebDavStorage = Setting("WEBDAV_STORAGE", "/tmp/zendebex-webdav/storage");

        private static string Setting(string name, string @default)
        {
            return Environment.GetEnvironmentVariable(name) ?? @default;
        }
    }
}
