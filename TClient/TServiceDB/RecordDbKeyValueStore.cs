/*
 * Looks up one text value by key in the KeyValueStore table of the database behind ConStrRecord,
 * opening and closing a new SQLite connection for every lookup. GetValue turns an enum member into
 * its name and passes it to the private reader, and GetValueLong converts that text to a 64-bit
 * integer. The read path is the same as TKeyValueStore's except for the connection string.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using TServiceCommon;

namespace TClient.TServiceDB
{
    /// <summary>
    /// Reads the KeyValueStore table of the record database (ConStrRecord), which holds its own
    /// Schema number.
    /// </summary>
    public class RecordDbKeyValueStore
    {
        public enum KeyNameEnum
        {
            Schema
        }

        private static string ReadKeyValueStore(string key)
        {
            const string Sql = @"select Value from KeyValueStore where Key=@key";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {

                        cmd.CommandText = Sql;
                        var p = new SQLiteParameter("@key", DbType.String);
                        cmd.Parameters.Add(p);
                        p.Value = key;

                        // With no matching row ExecuteScalar returns null and the cast yields
                        // null; a stored NULL comes back as DBNull, and the cast throws.
                        return (string)cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 文字列
        /// </summary>
        public static string GetValue(KeyNameEnum key)
        {
            var name = Enum.GetName(typeof(KeyNameEnum), key);
            return ReadKeyValueStore(name);
        }

        public static long GetValueLong(KeyNameEnum key)
        {
            var v = GetValue(key);
            // A null value converts to 0; text that is not an integer throws FormatException.
            return Convert.ToInt64(v);
        }
    }
}
