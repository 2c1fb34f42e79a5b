/*
 * Runs the service's endless scan-and-transfer cycle until an exit request is seen. Each pass
 * loads settings and, while there are none or a break is set, sleeps ten seconds and retries.
 * Passes start at least ten seconds apart; each one scans every task and then runs the transfer.
 * The static exit flag is set by EXE終了 and checked at the top of each pass and again between scan
 * and transfer. Meanwhile TCurrentStatus moves through Wait, Scan and Transfer, then to Complete
 * or back to Wait. After a successful transfer, the UpdateTaskMaxLogID value read at the start of
 * the pass is stored as TransferMaxLogID.
 */
namespace LanteLix.TServiceBL
{
    using System;
    using System.Threading;
    using TClient.TServiceDB;
    using LanteLix.TServiceDB;

    public class MainLoop
    {
        /// <summary>
        /// Set to true by EXE終了 and never reset in this class. Once it is set, a later call to
        /// Execute also returns at its first check.
        /// </summary>
        private static bool 処理終了フラグ;
        private delegate void TaskDelegate(TSettings Setting);

        public static void EXE終了()
        {
            処理終了フラグ = true;
        }


        public static bool is終了フラグ()
        {
            return 処理終了フラグ;
        }



        public static void Execute()
        {
            DateTime? lastPassStart = null; //新しくしている場合は値が入っている

            TCurrentStatus.SetStatus(CurrentStatusEnum.Wait);
            while (true)
            {
                // Read before any work, so the value stored after a successful pass is the one
                // from that pass's start. An increase during the scan or transfer is stored only
                // after a later successful pass.
                var fileVersion = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.UpdateTaskMaxLogID);
                if (is終了フラグ())
                {
                    return;
                }

                var setting = SettingManager.Load();
                if (setting == null)
                {
                    //設定がまだなく、待機
                    Thread.Sleep(10000);
                    continue;
                }


                // 洗い替え takes no argument and runs once per entry in setting.Tasks, so it is not
                // called when there are no tasks.
                foreach (var task in setting.Tasks) {
                    TTask.洗い替え();
                }


                // Checked after the settings load and 洗い替え, so those still run every ten seconds
                // while a break is set; lastPassStart stays unchanged.
                if (TBreak.IsBreak())
                {
                    // 停止フラグが入っているとき
                    Thread.Sleep(10000);
                    continue;
                }

                // Spaces pass starts at least ten seconds apart. With the last start at t=0 and
                // now at t=4, the loop sleeps 6 seconds; after a 15-second pass, nextStart is
                // already past and there is no sleep. The exit flag is not checked during this
                // sleep.
                if (lastPassStart == null)
                {
                    lastPassStart = DateTime.Now;
                }
                else
                {
                    var now = DateTime.Now;
                    var nextStart = lastPassStart.Value.AddSeconds(10);
                    if (nextStart > now)
                    {
                        Thread.Sleep(nextStart - now);
                    }
                    lastPassStart = DateTime.Now;
                }

                //ここからやっと処理できる
                TCurrentStatus.SetStatus(CurrentStatusEnum.Scan);

                // FileScan catches and logs its own exceptions, so a failed scan still goes on to
                // the transfer below.
                FileScan(setting);
                // An exit request made during a long scan skips the transfer and leaves the status
                // at Wait.
                if (is終了フラグ())
                {
                    TCurrentStatus.SetStatus(CurrentStatusEnum.Wait);
                    return;
                }

                TCurrentStatus.SetStatus(CurrentStatusEnum.Transfer);

                // FileTransferMethod returns false instead of throwing; a false result leaves
                // TransferMaxLogID unchanged and writes no completion log.
                var success = FileTransferMethod(setting);
                if (success)
                {
                    TCurrentStatus.SetStatus(CurrentStatusEnum.Complete);

                    // WEB設定書き戻し
                    TKeyValueStore.SetValue(TKeyValueStore.KeyNameEnum.TransferMaxLogID, fileVersion.ToString());
                    var log = new TLog();
                    log.WriteLog(null, TLog.StatusEnum.転送完了, "");
                }
                else
                {
                    TCurrentStatus.SetStatus(CurrentStatusEnum.Wait);
                }
            }
        }



        /// <summary>
        /// Turns any exception from FileTransfer.Execute into false after logging its type, message
        /// and stack trace, so the loop in Execute keeps running.
        /// </summary>
        public static bool FileTransferMethod(TSettings Setting)
        {
            try
            {
                return FileTransfer.Execute(Setting);
            }
            catch (Exception ex)
            {
                var log = TLog.Create(null, "FileTransfer_Exception");
                log.WriteLog(null, TLog.StatusEnum.エラー発生, ex.GetType() + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
        }



        /// <summary>
        /// SpeedWait.Wait処理 runs before the 処理対象フラグ check, so skipped tasks still incur the wait.
        /// Upload tasks are scanned through TaskUpload, and download tasks run through
        /// TaskDownSync. One try encloses the whole loop, so an exception from any task ends the
        /// scan for every task after it in this pass.
        /// </summary>
        public static void FileScan(TSettings Setting)
        {
            try
            {
                foreach (var task in Setting.Tasks)
                {
                    SpeedWait.Wait処理();

                    if (task.処理対象フラグ)
                    {
                        var log = TLog.Create(task.ID, "UpdateCheck");
                        switch (task.UpDownStatus)
                        {
                            case TTask.UpDownStatusEnum.Upload:
                                {
                                    var upload = new TaskUpload();
                                    upload.Scanning(Setting, log, task);
                                    break;
                                }
                            case TTask.UpDownStatusEnum.Download:
                                {
                                    var downSync = new TaskDownSync();
                                    downSync.Execute(Setting, log, task);
                                    break;
                                }
                            default:
                                // An unexpected UpDownStatus lands in the catch below, which logs
                                // it and stops the remaining tasks for this pass.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var log = TLog.Create(null, "FileScan_Exception");
                log.WriteLog(null, TLog.StatusEnum.エラー発生, ex.GetType() + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

    }
}
