/*
 * Lists the known-folder paths stored in the SpecialFolders table of the settings database. For
 * each SpecialType member it queries the row whose Key equals the member name, then the row with a
 * "public_" prefix, ignoring case in both. Each match is yielded keyed by the plain member name,
 * so one name can appear twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using TServiceCommon;

namespace TClient.TServiceDB
{
    public class TKnownFolders
    {
        /// <summary>
        /// Because this is an iterator, nothing runs until enumeration starts, and the connection
        /// stays open until enumeration finishes or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetKnownFolders()
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    foreach (var x in Enum.GetValues(typeof(SpecialType)))
                    {
                        var v = x.ToString();
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"select * from SpecialFolders where UPPER(Key) like UPPER(@key)";
                            var p = new SQLiteParameter("@key", DbType.String);
                            cmd.Parameters.Add(p);
                            p.Value = v;
                            using (var dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    // A NULL Value column is yielded as a null path.
                                    yield return new KeyValuePair<string, string>(v, dr["Value"] == DBNull.Value ? null : (string)dr["Value"]);
                                }
                            }
                        }
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"select * from SpecialFolders where UPPER(Key) like UPPER(@key)";
                            var p = new SQLiteParameter("@key", DbType.String);
                            cmd.Parameters.Add(p);
                            // Rows found with the prefix are still reported under the unprefixed
                            // name v.
                            p.Value = "public_" + v;
                            using (var dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    yield return new KeyValuePair<string, string>(v, dr["Value"] == DBNull.Value ? null : (string)dr["Value"]);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
