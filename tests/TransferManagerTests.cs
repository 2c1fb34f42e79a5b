/*
 * Checks Core.Transfer against the agent's own database types on master.db and transaction.db.
 * Each test resets the data, writes through Core (or through the agent types directly), and then
 * reads back with TTask, TKeyValueStore, TLog, TRecord and TCurrentStatus, or with raw SQL through
 * Scalar and Count. Log row counts before and after a commit show whether UpdateTasks found any
 * change. The status and log tests write agent-side rows directly and check how Core.Transfer
 * turns them into status and log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jp.Zendebex.Client.Core.Model;
using LanteLix.TServiceDB;
using TClient.TServiceDB;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    public class TransferManagerTests
    {
        /// <summary>
        /// A null taskId lets UpdateTasks assign a new id; an id already in the list makes the task
        /// update that row.
        /// </summary>
        private static Task UploadTask(string taskId, long interval, params Location[] locations)
        {
            var task = new Task() { TaskId = taskId, Direction = DirectionKind.Upload, Continuity = ContinuityKind.Multiple, Interval = interval, RepositoryId = "repo" };
            foreach (var location in locations) task.Locations.Add(location);
            return task;
        }

        private static Location Custom(string path)
        {
            // The repository path is "root" plus the local path, so Custom("/upload") gives
            // "root/upload". Custom(null) gives a null local path.
            return new Location() { Kind = LocationKind.Custom, Label = path, LocalPath = path, RepositoryPath = "root" + path };
        }

        private static Location Desktop()
        {
            return new Location() { Kind = LocationKind.Desktop, Label = "desktop", RepositoryPath = "home/desktop" };
        }

        private static long Count(string sql)
        {
            return (long) Scalar("master.db", sql);
        }

        [Fact]
        public void SuspendAndResumeWriteTheBreakFlagTheAgentReads()
        {
            ResetData();
            // Fresh data starts in the working state.
            Assert.True(Core.Transfer.IsWorking());
            Core.Transfer.SuspendWork();
            Assert.False(Core.Transfer.IsWorking());
            // Suspending sets the break flag that TBreak reads, and resuming clears it.
            Assert.True(TBreak.IsBreak());
            Core.Transfer.ResumeWork();
            Assert.True(Core.Transfer.IsWorking());
            Assert.False(TBreak.IsBreak());
        }

        [Fact]
        public void SpeedIsStoredAsTheNumberTheAgentWaitsOn()
        {
            ResetData();
            // Fresh data starts at Fast.
            Assert.Same(SpeedKind.Fast, Core.Transfer.GetSpeed());
            Core.Transfer.UpdateSpeed(SpeedKind.VerySlow);
            Assert.Same(SpeedKind.VerySlow, Core.Transfer.GetSpeed());
            // The speed is stored in the key-value store as the number of the matching
            // TTask.SpeedEnum value.
            Assert.Equal(TTask.SpeedEnum.VerySlow, (TTask.SpeedEnum) TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.Speed));
            TKeyValueStore.SetValue(TKeyValueStore.KeyNameEnum.Speed, "7");
            // A stored number with no matching value makes GetSpeed throw instead of falling back.
            Assert.Throws<ArgumentOutOfRangeException>(() => Core.Transfer.GetSpeed());
        }

        [Fact]
        public void RegisterTasksStoresTasksFoldersAndALogTheAgentLoads()
        {
            ResetData();
            // The unreachable backend lets registration run without a server and leaves the
            // repository marked as degraded.
            Core.Config.SaveClientConfig(new ClientConfig() { Backend = "http://127.0.0.1:9/", RepositoryId = "repo" });
            var task = UploadTask(null, 60, Custom("/upload"), Desktop());
            Core.Operation.RegisterTasks(new List<Task>() { task });

            Assert.NotNull(task.TaskId);
            Assert.Equal(task.TaskId, Core.Config.LoadClientConfig().Tasks.Single().TaskId);
            var loaded = TTask.Load().Single();
            // Registration assigns the id, a numeric string equal to the row's ID.
            Assert.Equal(long.Parse(task.TaskId), loaded.ID);
            Assert.Equal(60L, loaded.処理頻度分数);
            Assert.Equal(TTask.UpDownStatusEnum.Upload, loaded.UpDownStatus);
            Assert.Equal("repo", loaded.RepositoryId);
            Assert.True(loaded.処理対象フラグ);
            // A custom location is stored as a processing directory with its local path.
            Assert.Equal("/upload", loaded.処理対象ディレクトリ.Single().path);
            Assert.Equal("0", loaded.特殊ディレクトリ.Single().path);
            // The desktop location is stored as a special directory carrying its repository path.
            Assert.Equal("home/desktop", loaded.特殊ディレクトリ.Single().serverpath);
            var folders = TKnownFolders.GetKnownFolders().ToList();
            Assert.Contains(new KeyValuePair<string, string>("Desktop", Core.Environment.GetKnownFolderPath(KnownFolderKind.Desktop)), folders);
            // The known-folders table holds 12 rows, and its Desktop entry matches
            // Core.Environment's path.
            Assert.Equal(12L, Count("select count(*) from SpecialFolders"));
            // UpdateTaskMaxLogID records the newest Log id written by the commit, and
            // UpdateNotification is set to 1.
            Assert.Equal(Count("select max(id) from Log"), TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.UpdateTaskMaxLogID));
            Assert.NotNull(TLog.MaxLog(loaded.ID));
            Assert.Equal(1L, TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.UpdateNotification));
            // The backend is not reachable, so the repository stays marked as not up to date.
            Assert.True(Core.Config.RepositoryDegraded);
        }

        [Fact]
        public void CommitLogsOnlyWhatChanged()
        {
            ResetData();
            var task = UploadTask(null, 60, Custom("/upload"), Desktop());
            Core.Transfer.UpdateTasks(new List<Task>() { task });
            // Baseline log count after the first commit.
            var logs = Count("select count(*) from Log");

            // The same settings and folders, the known folder included, are left alone.
            Core.Transfer.UpdateTasks(new List<Task>() { UploadTask(task.TaskId, 60, Desktop(), Custom("/upload")) });
            // The same task with its locations in reverse order counts as unchanged and writes no
            // log.
            Assert.Equal(logs, Count("select count(*) from Log"));

            // Another interval updates the row; other folders replace the children.
            Core.Transfer.UpdateTasks(new List<Task>() { UploadTask(task.TaskId, 30, Custom("/upload")) });
            Assert.Equal(30L, Count("select freq from Tasks where id = " + task.TaskId));
            // Dropping the desktop location leaves one child row.
            Assert.Equal(1L, Count("select count(*) from TasksChild"));
            Core.Transfer.UpdateTasks(new List<Task>() { UploadTask(task.TaskId, 30, Custom("/other")) });
            Assert.Equal("/other", TTask.Load().Single().処理対象ディレクトリ.Single().path);
            // Two changed commits add two logs. The first changed both the interval and the
            // folders yet wrote one, so the count is per commit, not per change.
            Assert.Equal(logs + 2, Count("select count(*) from Log"));

            // A commit the database refuses (a folder with no path) is rolled back and reported.
            Assert.Throws<System.Data.SQLite.SQLiteException>(() => Core.Transfer.UpdateTasks(new List<Task>() { UploadTask(task.TaskId, 15, Custom(null)) }));
            // The interval is still 30, not 15, so the failed commit left nothing behind.
            Assert.Equal(30L, Count("select freq from Tasks where id = " + task.TaskId));
        }

        [Fact]
        public void TasksMissingFromTheListAreRemovedAndUnknownIdsAreMadeAnew()
        {
            ResetData();
            var kept = UploadTask(null, 60, Custom("/kept"));
            var removed = UploadTask(null, 60, Custom("/removed"));
            Core.Transfer.UpdateTasks(new List<Task>() { kept, removed });
            var download = new Task() { TaskId = "999", Direction = DirectionKind.Download, Continuity = ContinuityKind.OneShot, Interval = 5, RepositoryId = "other" };
            download.Locations.Add(new Location() { Kind = LocationKind.Custom, Label = "d", LocalPath = "/restore", RepositoryPath = "other/root/x" });
            // The second list leaves out one stored task and adds a download whose id 999 is not
            // stored.
            Core.Transfer.UpdateTasks(new List<Task>() { kept, download });

            // The unknown id is replaced by a newly assigned one.
            Assert.NotEqual("999", download.TaskId);
            Assert.Equal(0L, Count("select count(*) from Tasks where id = " + removed.TaskId));
            // The omitted task loses both its Tasks row and its child rows.
            Assert.Equal(0L, Count("select count(*) from TasksChild where taskid = " + removed.TaskId));
            var loaded = TTask.Load().Single(t => t.ID == long.Parse(download.TaskId));
            Assert.Equal(TTask.UpDownStatusEnum.Download, loaded.UpDownStatus);
            // The one-shot download is stored with no interval, although it was given 5.
            Assert.Null(loaded.処理頻度分数);

            // Committed again, the one-shot download keeps no interval and is left alone.
            var logs = Count("select count(*) from Log");
            Core.Transfer.UpdateTasks(new List<Task>() { kept, download });
            // The stored interval is a database NULL, and the unchanged list writes no log.
            Assert.Equal(DBNull.Value, Scalar("master.db", "select freq from Tasks where id = " + download.TaskId));
            Assert.Equal(logs, Count("select count(*) from Log"));
        }

        [Fact]
        public void StatusFollowsTheAgentsProgressAndLogs()
        {
            ResetData();
            var status = Core.Transfer.GetStatus();
            // With no tasks and no agent status, the kind is Stop and the status counts as
            // completed.
            Assert.Same(TransferStatusKind.Stop, status.Kind);
            Assert.True(status.Completed);

            Core.Transfer.UpdateTasks(new List<Task>() { UploadTask(null, 60, Custom("/upload")) });
            TCurrentStatus.SetStatus(CurrentStatusEnum.Scan);
            // The agent's Scan state shows as Prepare and not completed.
            Assert.Same(TransferStatusKind.Prepare, Core.Transfer.GetStatus().Kind);
            Assert.False(Core.Transfer.GetStatus().Completed);

            TCurrentStatus.SetStatus(CurrentStatusEnum.Transfer);
            TCurrentStatus.StartTransfer();
            TCurrentStatus.Update();
            status = Core.Transfer.GetStatus();
            Assert.Same(TransferStatusKind.Transfer, status.Kind);
            Assert.Equal(1L, status.Transfered);
            // After StartTransfer and Update, the Transfer state reports one transferred and none
            // prepared.
            Assert.Equal(0L, status.Prepared);

            // Completed is true here only after TransferMaxLogID is set to UpdateTaskMaxLogID and
            // the state is Complete.
            TKeyValueStore.SetValue(TKeyValueStore.KeyNameEnum.TransferMaxLogID, TKeyValueStore.GetValue(TKeyValueStore.KeyNameEnum.UpdateTaskMaxLogID));
            TCurrentStatus.SetStatus(CurrentStatusEnum.Complete);
            status = Core.Transfer.GetStatus();
            Assert.Same(TransferStatusKind.Stop, status.Kind);
            Assert.True(status.Completed);
        }

        [Fact]
        public void RecordsKeepTheirTaskAndNewSizeAndTheRecordDatabaseItsSchema()
        {
            ResetData();
            var record = new TRecord() { TaskID = 7, サーバパス = "repo/x.txt", ローカル絶対パス = "/restore/x.txt", コンピュータ名 = "", アイテム名 = "x.txt", アイテムステータス = ItemEnum.File, ルート種類 = RootEnum.NONE };
            record.Write();
            var fetched = TRecord.GetDownload対象データ(ItemEnum.File).Single();
            Assert.Equal(7L, fetched.TaskID);
            var date = new DateTime(2026, 12, 1, 10, 0, 0);
            // Update stores the new size and update time; reading the record again shows both,
            // with TaskID still 7.
            fetched.Update(5, date);
            fetched = TRecord.GetDownload対象データ(ItemEnum.File).Single();
            Assert.Equal(5L, fetched.サイズ);
            Assert.Equal(date, fetched.更新日時);

            Scalar("transaction.db", "update KeyValueStore set Value = '2' where Key = 'Schema'");
            // A Schema value written with raw SQL is read back as the number 2.
            Assert.Equal(2L, RecordDbKeyValueStore.GetValueLong(RecordDbKeyValueStore.KeyNameEnum.Schema));
        }

        [Fact]
        public void LogsAreFilteredByKindAndDateAndPagedInOrder()
        {
            ResetData();
            var record = new TRecord() { サーバパス = "repo/root/a.txt", ローカル絶対パス = "/root/a.txt", コンピュータ名 = "", アイテム名 = "a.txt", アイテムステータス = ItemEnum.File, ルート種類 = RootEnum.NONE };
            record.Write();
            var log = TLog.Create(null, "test");
            // The first log has no record. The later two are linked to the record and to record.ID
            // + 1, and no record row has that second id.
            log.WriteLog(null, TLog.StatusEnum.設定を更新, "first");
            var middle = DateTime.Now;
            // The 20 ms pause keeps middle strictly between the first log and the other two, so a
            // date filter can split them.
            System.Threading.Thread.Sleep(20);
            log.WriteLog(record.ID, TLog.StatusEnum.サーバーエラー, "401");
            log.WriteLog(record.ID + 1, TLog.StatusEnum.ローカルファイルが存在しなかった, "skipped");

            var errors = Core.Transfer.GetLogs(new List<TransferLogKind>() { TransferLogKind.RepositoryError }, null, null, true, 0, 10);
            var error = errors.Single();
            // The error code 401 is read from the log's detail, and the local and repository paths
            // come from the linked record.
            Assert.Equal(401, error.RepositoryErrorCode);
            Assert.Equal("/root/a.txt", error.LocalPath);
            Assert.Equal("repo/root/a.txt", error.RepositoryUrl);

            var all = new List<TransferLogKind>(Kind<TransferLogKind>.Values);
            // With true, logs come newest first.
            Assert.Equal(new[] { "skipped", "401", "first" }, Core.Transfer.GetLogs(all, null, null, true, 0, 10).Select(l => l.Detail));
            // With false, logs come oldest first; offset 1 and count 1 pick the second oldest,
            // "401".
            Assert.Equal(new[] { "401" }, Core.Transfer.GetLogs(all, null, null, false, 1, 1).Select(l => l.Detail));
            // With no start date and middle as the end date, only the first log remains.
            Assert.Equal(new[] { "first" }, Core.Transfer.GetLogs(all, null, middle, true, 0, 10).Select(l => l.Detail));
            // From middle onward, in ascending order, the later two remain.
            Assert.Equal(new[] { "401", "skipped" }, Core.Transfer.GetLogs(all, middle, DateTime.Now.AddMinutes(1), false, 0, 10).Select(l => l.Detail));
            // The oldest log has no record and no code, so its RepositoryErrorCode is 0.
            Assert.Equal(0, Core.Transfer.GetLogs(all, null, null, true, 0, 10).Last().RepositoryErrorCode);
        }
    }
}
