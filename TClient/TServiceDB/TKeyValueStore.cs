/*
 * Reads and writes named values in the KeyValueStore table of the settings database
 * (ConStrSetting). Reads go through ReadKeyValueStore, which opens a connection per lookup;
 * GetValue maps an enum member to its name, and GetValueLong converts the text to a 64-bit
 * integer. Writes go through SetValueConnection, either directly on a caller's open connection or
 * through SetValue, which opens its own.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using TServiceCommon;

namespace TClient.TServiceDB
{
    public class TKeyValueStore
    {
        /// <summary>
        /// Each member's name is the exact Key string used in SQL; the numeric values are never
        /// stored.
        /// </summary>
        public enum KeyNameEnum
        {
            Break,
            RetryMax,
            RetryInterVal,
            SpeedFast,
            SpeedMiddle,
            SpeedSlow,
            SpeedVerySlow,
            Schema,
            Speed,
            UpDownUnitSize,
            UpdateNotification,
            UpdateTaskMaxLogID,
            TransferMaxLogID,
        }
        
        //スキーマ
        public static string Schema() { return ReadKeyValueStore("Schema");}

        //ブレイク
        public static bool IsBreak()
        {
            // Only a stored value of exactly 1 counts as a break; a missing row reads as null,
            // converts to 0 and gives false.
            if (Convert.ToInt64(ReadKeyValueStore("Break")) == 1)
            {
                return true;
            }
            else
            {
                return false;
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
            return Convert.ToInt64(v);
        }

        private static string ReadKeyValueStore(string key)
        {
            const string Sql = @"select Value from KeyValueStore where Key=@key";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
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

                        // No matching row gives null; a NULL column comes back as DBNull and makes
                        // the cast throw.
                        return (string)cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public static void SetValue(KeyNameEnum key, string value)
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    SetValueConnection(conn, key, value);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// The caller owns conn, which must already be open; it is neither opened nor closed here,
        /// so the update joins any transaction the caller has begun on it, as SetStatus does.
        /// </summary>
        public static void SetValueConnection(SQLiteConnection conn, KeyNameEnum key, string value)
        {
            // Only updates an existing row; a key with no row stays absent and no error is raised.
            const string Sql = @"update KeyValueStore set value=@value where Key=@key";

            using (var cmd = conn.CreateCommand())
            {

                cmd.CommandText = Sql;
                var nameKey = Enum.GetName(typeof(KeyNameEnum), key);
                {
                    var p = new SQLiteParameter("@key", DbType.String);
                    cmd.Parameters.Add(p);
                    p.Value = nameKey;
                }

                {
                    var p = new SQLiteParameter("@value", DbType.String);
                    cmd.Parameters.Add(p);
                    p.Value = value;
                }

                cmd.ExecuteNonQuery();
            }
        }
    }
}
