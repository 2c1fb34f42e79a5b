/*
 * Reads the scheduled tasks whose procflag is 1 from the SQLite settings database, along with each
 * task's target, excluded and special directories from taskschild. It then decides whether each
 * task is due and writes back when it has run. 洗い替え compares each active task's stored
 * MaxLogDetailsID with the value from TLog.MaxLog and sets force when they differ. 全タスク洗い替え sets
 * force on every row. 処理完了 moves the previous-run time forward in whole frequency steps and clears
 * force. For tasks without a frequency it also clears procflag, so they drop out of the next Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using TServiceCommon;

namespace LanteLix.TServiceDB
{
    [System.Diagnostics.DebuggerDisplay("{ID}\t{タスク名}\t{前回処理日}\t{処理頻度分数}")]
    public class TTask
    {
        /// <summary>
        /// Builds one TTask per active row and returns an empty list when none match. The direct
        /// casts need the reader to box exactly long, string, DateTime and bool; any other boxed
        /// type throws InvalidCastException.
        /// </summary>
        public static List<TTask> Load()
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "select id, name, previous, freq, UpDownStatus, force, RepositoryId from  tasks where procflag=1";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            List<TTask> list = new List<TTask>();

                            while (reader.Read())
                            {
                                TTask task = new TTask();
                                task.ID = (long)reader["id"];
                                task.タスク名 = (string)reader["name"];
                                // A null previous date means the task has never run, which makes
                                // 処理対象フラグ return true.
                                task.前回処理日 = reader["previous"] == DBNull.Value ? null : new DateTime?((DateTime)reader["previous"]);
                                task.処理頻度分数 = reader["freq"] == DBNull.Value ? null : new long?((long)reader["freq"]);
                                // UpDownStatusEnum's underlying type is long, so the boxed long
                                // from the reader unboxes straight to the enum.
                                task.UpDownStatus = (UpDownStatusEnum)reader["UpDownStatus"];
                                task.強制 = (bool)reader["force"];
                                // Each of these three calls opens its own connection while this
                                // reader is still open, so every task costs three extra queries.
                                task.処理対象ディレクトリ.AddRange(Get対象ディレクトリ(task.ID));
                                task.対象外ディレクトリ.AddRange(Get除外ディレクトリ(task.ID));
                                task.特殊ディレクトリ.AddRange(Get特殊ディレクトリ(task.ID));
                                task.RepositoryId = reader["RepositoryId"] == DBNull.Value ? null : (string)reader["RepositoryId"];
                                list.Add(task);
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    conn.Close();

                }
            }
        }

        /// <summary>
        /// Tasks where MaxLog returns null are left unchanged. Example: with a stored value of 40
        /// and MaxLog returning 42, the task gets force=1 and maxlogdetailsid=42. A later run that
        /// again sees 42 writes nothing, so the same value forces a task only once.
        /// </summary>
        public static void 洗い替え()
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "select MaxLogDetailsID, id from  tasks where procflag=1";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var maxlog = TClient.TServiceDB.TLog.MaxLog((long)reader["id"]);
                                if (maxlog != null)
                                {
                                    long? old = reader["MaxLogDetailsID"] == DBNull.Value ? null : new long?((long)reader["MaxLogDetailsID"]);
                                    // A stored null counts as different, so a task that has never
                                    // been recorded is forced on its first match.
                                    if (old == null || old != maxlog.Value)
                                        UpdateForce(conn, (long)reader["id"], maxlog.Value);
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

        /// <summary>
        /// Runs on the caller's connection while 洗い替え's reader is still open. Setting force=1 makes
        /// 処理対象フラグ true on the next Load, and the stored logid stops 洗い替え from forcing again for
        /// the same value.
        /// </summary>
        private static void UpdateForce(SQLiteConnection conn, long taskid, long logid)
        {
            using (SQLiteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "update tasks set force=1, maxlogdetailsid=@logid where id=@taskid";

                SQLiteParameter param = new SQLiteParameter("@taskid", System.Data.DbType.Int64);
                cmd.Parameters.Add(param);
                param.Value = taskid;

                SQLiteParameter param2 = new SQLiteParameter("@logid", System.Data.DbType.Int64);
                cmd.Parameters.Add(param2);
                param2.Value = logid;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Keeps the schedule on its original grid instead of restarting it from the moment of
        /// completion. Example: previous 10:00, frequency 60 and now 12:30 step through 11:00 and
        /// 12:00. The next step, 13:00, is later than now, so 12:00 is stored. A previous date
        /// already in the future is stored unchanged.
        /// </summary>
        public void 処理完了()
        {
            // Zero is sent here because AddMinutes(0) would never move previous forward and the
            // loop below would never end.
            if ( !処理頻度分数.HasValue || 処理頻度分数.Value == 0 || !前回処理日.HasValue)
            {
                処理完了Internal(DateTime.Now);
                return;
            }

            var now = DateTime.Now;
            var previous = 前回処理日.Value;

            // Iterations grow with elapsed time divided by frequency: a one-minute task last run a
            // year ago loops about 525,600 times.
            while(true)
            {
                var next = previous.AddMinutes(処理頻度分数.Value);
                if (next > now)
                {
                    処理完了Internal(previous);
                    break;
                }

                previous = next;
            }

        }

        /// <summary>
        /// Both branches clear force, which uses up the effect of 洗い替え or 全タスク洗い替え. Only a null
        /// frequency also sets procflag=0, which takes the task out of Load's filter. A zero
        /// frequency keeps procflag unchanged.
        /// </summary>
        private void 処理完了Internal(DateTime previous)
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    if (処理頻度分数 == null)
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "update tasks set previous=@previous, procflag=0, force=0 where id=@id";

                            SQLiteParameter param = new SQLiteParameter("@previous", System.Data.DbType.DateTime);
                            cmd.Parameters.Add(param);
                            param.Value = previous;

                            SQLiteParameter param2 = new SQLiteParameter("@id", System.Data.DbType.Int64);
                            cmd.Parameters.Add(param2);
                            param2.Value = ID;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "update tasks set previous =@previous, force=0 where id=@id";

                            SQLiteParameter param = new SQLiteParameter("@previous", System.Data.DbType.DateTime);
                            cmd.Parameters.Add(param);
                            param.Value = previous;

                            SQLiteParameter param2 = new SQLiteParameter("@id", System.Data.DbType.Int64);
                            cmd.Parameters.Add(param2);
                            param2.Value = ID;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

        }

        /// <summary>
        /// Sets force=1 with no where clause, including rows whose procflag is 0. Every task
        /// returned by the next Load then reports 処理対象フラグ as true.
        /// </summary>
        public static void 全タスク洗い替え()
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "update tasks set force=1";
                        cmd.ExecuteNonQuery();
                    }
                    
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// These three wrappers differ only in the StatusEnum value passed to the shared query.
        /// </summary>
        static private TTaskChild[] Get対象ディレクトリ(long taskid)
        {
            return Get対象ディレクトリInternal(taskid, StatusEnum.Target);
        }
        static private TTaskChild[] Get除外ディレクトリ(long taskid)
        {
            return Get対象ディレクトリInternal(taskid, StatusEnum.Except);
        }
        static private TTaskChild[] Get特殊ディレクトリ(long taskid)
        {
            return Get対象ディレクトリInternal(taskid, StatusEnum.Special);
        }

        /// <summary>
        /// Returns the path and serverpath pairs stored for the given task and status, in reader
        /// order. A null serverpath stays null, and an empty array is returned when nothing
        /// matches.
        /// </summary>
        static private TTaskChild[] Get対象ディレクトリInternal(long taskid, StatusEnum Status)
        {
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "select path, serverpath from taskschild where taskid=@taskid and status =@status";

                        SQLiteParameter param = new SQLiteParameter("@taskid", System.Data.DbType.Int64);
                        cmd.Parameters.Add(param);
                        param.Value = taskid;

                        // The status is bound as its StatusEnum integer, 1 to 3, matching the
                        // taskschild status column.
                        SQLiteParameter param2 = new SQLiteParameter("@status", System.Data.DbType.Int32);
                        cmd.Parameters.Add(param2);
                        param2.Value = (int)Status;

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            List<TTaskChild> list = new List<TTaskChild>();

                            while (reader.Read())
                            {
                                list.Add(new TTaskChild((string)reader["path"], reader["serverpath"] == DBNull.Value ? null : (string)reader["serverpath"]));
                            }

                            return list.ToArray();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public long ID { get; set; }
        public string タスク名 { get; set; }
        public DateTime? 前回処理日 { get; set; }
        public long? 処理頻度分数 { get;set; }
        /// <summary>
        /// These lists are created in the constructor and have private setters, so they are never
        /// null; Load only appends to them.
        /// </summary>
        public List<TTaskChild> 処理対象ディレクトリ { get; private set; }
        public List<TTaskChild> 対象外ディレクトリ { get; private set; }
        public List<TTaskChild> 特殊ディレクトリ { get; private set; }
        /// <summary>
        /// Set only from the force column in Load; the value in the database is changed through
        /// UpdateForce, 全タスク洗い替え and 処理完了.
        /// </summary>
        public bool 強制 { get; private set; }
        public string RepositoryId { get; set; }

        /// <summary>
        /// The checks run in order: force, then no frequency, then never run. After those, the task
        /// is due only when previous plus frequency is strictly earlier than now. Example: previous
        /// 10:00, frequency 30 and now exactly 10:30 gives false; at 10:31 it gives true.
        /// </summary>
        public bool 処理対象フラグ
        {
            get
            {
                if (強制)
                    return true;

                if (処理頻度分数 == null)
                    return true;

                if (前回処理日 == null)
                    return true;

                if (前回処理日.Value.AddMinutes(処理頻度分数.Value) < DateTime.Now)
                    return true;

                return false;
            }
        }

        public UpDownStatusEnum UpDownStatus { get; set; }

        public TTask()
        {
            処理対象ディレクトリ = new List<TTaskChild>();
            対象外ディレクトリ = new List<TTaskChild>();
            特殊ディレクトリ = new List<TTaskChild>();
        }

        /// <summary>
        /// Holds one taskschild row: a path, plus a serverpath that can be null.
        /// </summary>
        public class TTaskChild
        {
            /// <summary>
            /// This constructor leaves serverpath null.
            /// </summary>
            public TTaskChild(string path)
            {
                this.path = path;
            }

            public TTaskChild(string path, string serverpath)
            {
                this.path = path;
                this.serverpath = serverpath;
            }

            public string path { get; set; }
            public string serverpath { get; set; }
        }
        
        public enum SpeedEnum
        {
            Fast,
            Middle,
            Slow,
            VerySlow
        }

        /// <summary>
        /// These values are the integers compared against the status column in taskschild.
        /// </summary>
        public enum StatusEnum
        {
            Target = 1,
            Except = 2,
            Special = 3
        }

        /// <summary>
        /// Stored as a long in the UpDownStatus column: 0 for Upload and 1 for Download.
        /// </summary>
        public enum UpDownStatusEnum : long
        {
            Upload = 0,
            Download = 1
        }
    }


}
