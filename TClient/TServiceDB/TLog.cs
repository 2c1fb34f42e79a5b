/*
 * Records processing history in the settings database as one Log row per run, with many LogDetail
 * rows under it. Create inserts the Log row and keeps its new id; WriteLog, called on that
 * instance, adds a detail row with a status code and message. MaxLog finds the newest detail id
 * with status 設定を更新 for a task.
 */
using System;
using System.Linq;
using TServiceCommon;
using System.Data.SQLite;
using System.Data;

namespace TClient.TServiceDB
{
    public class TLog
    {
        /// <summary>
        /// The numbers are stored in LogDetail.Status and MaxLog searches for 10, so changing a
        /// value would misread rows already written.
        /// </summary>
        public enum StatusEnum : long
        {
            サーバーにディレクトリを作成 = 0,
            サーバーにファイルを作成 = 1,
            レコードにルートを追加 = 2,
            レコードにディレクトリを追加 = 3,
            レコードにファイルを追加 = 4,
            エラー発生 = 5,
            ローカルファイルを開く権限が無く開けなかった = 6,
            ローカルファイルが存在しなかった = 7,
            サーバーのオブジェクトを削除しようとしたがすでに削除済み = 8,
            サーバーのオブジェクトを削除 = 9,
            設定を更新 = 10,
            ローカルファイルが存在したのでダウンロードせず = 11,
            ローカルにファイルを作成 = 12,
            サーバーエラー = 13,
            転送完了 = 14
        }

        /// <summary>
        /// Set only by Create; an instance built with the default constructor keeps 0, and its
        /// WriteLog rows point at LogId 0.
        /// </summary>
        public long ID
        {
            get; private set;
        }

        public long? TaskID
        {
            get; private set;
        }

        public DateTime StartDate
        {
            get; private set;
        }

        public string ProcessName
        {
            get; private set;
        }

        public static TLog Create(long? taskid, string name)
        {
            var tlog = new TLog();
            tlog.TaskID = taskid;
            tlog.StartDate = DateTime.Now;
            tlog.ProcessName = name;

            // The select runs in the same command on the same connection, so last_insert_rowid
            // returns the id of this insert.
            const string Sql = @"insert into Log(taskid, startdate, processname) values ( @taskid, @startdate, @processname); select last_insert_rowid()";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = Sql;
                        // A null task id is stored as SQL NULL.
                        cmd.Parameters.Add(new SQLiteParameter("@taskid", DbType.Int64) { Value = (object)tlog.TaskID ?? DBNull.Value });
                        cmd.Parameters.Add(new SQLiteParameter("@startdate", DbType.DateTime) { Value = tlog.StartDate });
                        cmd.Parameters.Add(new SQLiteParameter("@processname", DbType.String) { Value = tlog.ProcessName });
                        // The scalar comes from the trailing select, a 64-bit integer, so the cast
                        // to long holds.
                        tlog.ID = (long)cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return tlog;

        }

        public void WriteLog(long? RecordID, StatusEnum status, string message)
        {
            const string Sql = @"insert into LogDetail(LogId, ProcDate, RecordId, Status, message) values (@LogId, @ProcDate,@RecordId, @Status, @message)";
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = Sql;
                        // The parameter names match the SQL text in case; the provider compares
                        // them exactly.
                        cmd.Parameters.Add(new SQLiteParameter("@LogId", DbType.Int64) { Value = ID });
                        // ProcDate is the time of each write, while StartDate on the Log row is
                        // the time of Create.
                        cmd.Parameters.Add(new SQLiteParameter("@ProcDate", DbType.DateTime) { Value = DateTime.Now });
                        cmd.Parameters.Add(new SQLiteParameter("@RecordId", DbType.Int64) { Value = RecordID });
                        cmd.Parameters.Add(new SQLiteParameter("@Status", DbType.Int64) { Value = (long)status });
                        cmd.Parameters.Add(new SQLiteParameter("@message", DbType.String) { Value = message });
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public static long? MaxLog(long taskid)
        {
            // The join ties each detail row to its Log row so the task filter can apply; max()
            // over no matching rows returns NULL.
            const string Sql = "select max(logdetail.id) from log inner join logDetail on logdetail.logid = log.id where logdetail.status=@Status and log.taskid=@taskid";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = Sql;

                        cmd.Parameters.Add(new SQLiteParameter("@Status", DbType.Int64) { Value = (long)StatusEnum.設定を更新 });
                        cmd.Parameters.Add(new SQLiteParameter("@taskid", DbType.Int64) { Value = taskid });
                        var v = cmd.ExecuteScalar();

                        // Example: if task 7 has no detail rows with status 10, max() yields NULL,
                        // which arrives as DBNull and is returned as null.
                        return v != DBNull.Value ? (long?)v : null;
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
