/*
 * Keeps the single CurrentStatus row (id 1) in the settings database up to date. StartTransfer
 * counts the Record rows in the record database that have procflag 1 and deleteflag 0, stores that
 * count as max and resets Count to 0; Update adds one to Count; SetStatus writes the status code.
 * FileScanCount throttles StartTransfer so it runs on the first call and then at most once per
 * interval, tracked in static fields shared by all callers.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SQLite;
using TServiceCommon;

namespace TClient.TServiceDB
{
    public static class TCurrentStatus
    {
        /// <summary>
        /// 前回FileScanCountを実行した時間
        /// </summary>
        public static DateTime? 前回FileScanCountを実行した時間 = null;
        /// <summary>
        /// 次回FileScanCountを実行するまでの時間
        /// </summary>
        public static TimeSpan 次回FileScanCountを実行するまでの時間 = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// ファイル数をアップデートすべきな時はそうする。
        /// </summary>
        public static void FileScanCount()
        {
            if (前回FileScanCountを実行した時間.HasValue == false)
            {
                // The first call runs StartTransfer at once; the time is stored first, so a
                // failing StartTransfer still waits a full interval before the next attempt.
                前回FileScanCountを実行した時間 = DateTime.Now;
                StartTransfer();
                return;
            }

            //一定時間経っていたら、カウントを更新する。
            if (前回FileScanCountを実行した時間 + 次回FileScanCountを実行するまでの時間 < DateTime.Now)
            {
                // With the 100 ms default, a call 150 ms after the last run refreshes the count,
                // while a call at 80 ms does nothing.
                前回FileScanCountを実行した時間 = DateTime.Now;
                StartTransfer();
            }
        }

        public static void StartTransfer()
        {
            const string RecordSql = @"select count(*)  from  Record  where procflag=1 and deleteflag=0";
            long max;
            // The count and the reset below use two separate connections to two databases, with no
            // transaction spanning them.
            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {

                        cmd.CommandText = RecordSql;
                        // count(*) comes back as a 64-bit integer, which is what the cast expects.
                        max = (long)cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    conn.Close();
                }

            }

            const string Sql = @"update CurrentStatus set Count=0, max = @max where id = 1";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();


                    using (var cmd = conn.CreateCommand())
                    {

                        cmd.CommandText = Sql;
                        cmd.Parameters.Add(new SQLiteParameter("@max", DbType.Int64) { Value = max});
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }

            }
        }

        public static void Update()
        {
            // Adds one to Count, which StartTransfer last reset to zero.
            const string Sql = @"update CurrentStatus set count= count+1 where id = 1";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();


                    using (var cmd = conn.CreateCommand())
                    {

                        cmd.CommandText = Sql;
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }

            }
        }

        public static void SetStatus(CurrentStatusEnum status)
        {
            const string Sql = @"update CurrentStatus set Status = {0} where id = 1";

            using (var conn = new SQLiteConnection(CoreProxyWrapper.ConStrSetting))
            {
                try
                {
                    conn.Open();
                    // Only Complete is rewritten below; every other status is written as passed.
                    var st = status;

                    // The UpdateNotification reset and the status update both run on this
                    // connection, so they commit or roll back together.
                    using (var trans = conn.BeginTransaction())
                    {
                        try
                        {
                            if (status == CurrentStatusEnum.Complete)
                            {
                                //UpdateNotificationがあればCompleteとして通知を戻し、無ければWaitにする。
                                {
                                    // GetValueLong opens its own connection, so this read is not
                                    // part of the transaction.
                                    if (TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.UpdateNotification) == 1)
                                    {
                                        st = CurrentStatusEnum.Complete;
                                        TKeyValueStore.SetValueConnection(conn, TKeyValueStore.KeyNameEnum.UpdateNotification, "0");
                                    }
                                    else
                                    {
                                        st = CurrentStatusEnum.Wait;
                                    }
                                }
                            }

                            using (var cmd = conn.CreateCommand())
                            {

                                // The enum's integer value is formatted straight into the SQL
                                // text.
                                cmd.CommandText = string.Format(Sql, (int)st);
                                cmd.ExecuteNonQuery();
                            }

                            trans.Commit();
                        }
                        catch
                        {
                            trans.Rollback();
                            throw;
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
