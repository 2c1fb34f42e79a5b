/*
 * Runs the transfer agent against a WebDAV node and checks the result by reading the node's
 * storage folder on disk at TestSupport.WebDavStorage/<repo>/… directly. Each test resets the
 * shared Core data and signs in with a Basic credential string. It builds temp folders, registers
 * tasks with BuildTask and then UpdateTasks, and drives either single passes or the threaded
 * Execute loop. Dispose puts a static MainLoop field back to false and deletes every folder
 * recorded by Folder, so no test leaves local files behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Jp.Zendebex.Client.Core.Model;
using LanteLix.TServiceBL;
using LanteLix.TServiceDB;
using Xunit;
using Task = Jp.Zendebex.Client.Core.Model.Task;

namespace Tests
{
    /// <summary>
    /// The transfer agent against the WebDAV node of stubs/webdav/start.sh. A pass is what
    /// MainLoop.Execute does: SettingManager.Load(), MainLoop.FileScan, MainLoop.FileTransferMethod.
    /// Each test has its own repository id, so its files sit in their own folder of the node.
    /// </summary>
    public class AgentTests : IDisposable
    {
        /// <summary>
        /// "t" plus the first 8 hex digits of a GUID, e.g. "t1a2b3c4d"; it names the test's folder
        /// on the node and is part of its temp folder names.
        /// </summary>
        private readonly string _repo = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Only folders made through Folder are listed; deleting one recursively also removes
        /// whatever CustomFolder nested inside it.
        /// </summary>
        private readonly List<string> _dirs = new List<string>();

        public void Dispose()
        {
            // MainLoop keeps its exit flag for the process.
            typeof(MainLoop).GetField("処理終了フラグ", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // The Exists check skips folders that a test already removed itself.
            foreach (var dir in _dirs) if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void UploadSendsCustomAndKnownFoldersToTheNode()
        {
            // The Core is shared through TestSupport, so its data is reset before any account or
            // task is set.
            TestSupport.ResetData();
            Assert.Null(SettingManager.Load()); // no account yet: the loop waits
            SignIn(TestSupport.WebDavPassword);
            var local = CustomFolder("a.txt", "sub/b.txt");
            // A fake home folder in temp, recorded for cleanup, stands in for the user's profile.
            var home = Folder(Path.Combine(Path.GetTempPath(), "zdhome-" + _repo));
            Write(home + "/Documents/notes/d.txt", "d");
            // The known folders are looked up (winhost: under $HOME) when the task is registered.
            var oldHome = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", home);
            // The finally block restores HOME even if Register throws, so later tests see the real
            // value.
            try { Register(Upload(local, new Location { Kind = LocationKind.Document, Label = "doc" })); }
            finally { Environment.SetEnvironmentVariable("HOME", oldHome); }

            Assert.True(Pass());

            // Each file holds its own relative path, so the content check also proves the file
            // landed at the right place.
            Assert.Equal("a.txt", File.ReadAllText(Node(local, "a.txt")));
            Assert.Equal("sub/b.txt", File.ReadAllText(Node(local, "sub/b.txt")));
            // Content of the Documents folder arrives under home/document on the node, not under
            // root/O.
            Assert.Equal("d", File.ReadAllText(Node("home/document/notes/d.txt")));
            var status = TestSupport.Core.Transfer.GetStatus();
            // Prepared > 0 rules out an empty pass; equality with Transfered means every prepared
            // item was sent.
            Assert.True(status.Prepared > 0);
            Assert.Equal(status.Prepared, status.Transfered);
        }

        [Fact]
        public void ExecuteTransfersAndStopsWhenAsked()
        {
            TestSupport.ResetData();
            SignIn(TestSupport.WebDavPassword);
            var local = CustomFolder("a.txt");
            Register(Upload(local));
            Assert.False(TestSupport.Core.Transfer.GetStatus().Completed);

            // A background thread cannot keep the test process alive if the loop never ends.
            var loop = new Thread(MainLoop.Execute) { IsBackground = true };
            loop.Start();
            // Polls up to 300 × 100 ms = 30 s for the uploaded file before asking the loop to
            // stop.
            for (int i = 0; i < 300 && !File.Exists(Node(local, "a.txt")); i++) Thread.Sleep(100);
            MainLoop.EXE終了();

            // Join returns false if the loop is still running after 30 s, failing the test.
            Assert.True(loop.Join(30000));
            Assert.True(File.Exists(Node(local, "a.txt")));
            // The pass wrote back the task version it started with (TransferMaxLogID).
            var status = TestSupport.Core.Transfer.GetStatus();
            Assert.True(status.Completed);
            Assert.Equal(TransferStatusKind.Stop, status.Kind);
        }

        [Fact]
        public void DownloadBringsTheNodeFolderIntoTheLocalFolder()
        {
            TestSupport.ResetData();
            SignIn(TestSupport.WebDavPassword);
            // The collections are made parent first, since MKCOL needs an existing parent; the
            // empty suffix creates the repository folder itself.
            foreach (var dir in new[] { "", "/share", "/share/sub" }) Dav("MKCOL", _repo + dir + "/", null);
            Dav("PUT", _repo + "/share/x.txt", "x");
            // A file name with a space exercises escaping of hrefs on the way down.
            Dav("PUT", _repo + "/share/sub/y y.txt", "y");
            var local = Folder(Path.Combine(Path.GetTempPath(), "zddown-" + _repo));
            // A one-shot download task names the repository explicitly and points at the node
            // folder repo/share.
            var task = new Task { Direction = DirectionKind.Download, Continuity = ContinuityKind.OneShot, RepositoryId = _repo };
            task.Locations.Add(new Location { Kind = LocationKind.Custom, Label = "down", RepositoryPath = _repo + "/share", LocalPath = local });
            Register(task);

            Assert.True(Pass());

            // The node folder arrives under its own name.
            Assert.Equal("x", File.ReadAllText(local + "/share/x.txt"));
            Assert.Equal("y", File.ReadAllText(local + "/share/sub/y y.txt"));
            // After the one-shot download, no task records remain.
            Assert.Empty(TTask.Load());
        }

        [Fact]
        public void ChangedFileIsSentAgainAndDeletedOnesAreDeletedOnTheNode()
        {
            TestSupport.ResetData();
            SignIn(TestSupport.WebDavPassword);
            var local = CustomFolder("a.txt", "gone.txt", "sub/b.txt");
            Register(Upload(local));
            // The first pass uploads all three files, so the second pass sees a change, a deleted
            // file and a deleted folder.
            Assert.True(Pass());

            File.WriteAllText(local + "/a.txt", "changed");
            File.Delete(local + "/gone.txt");
            Directory.Delete(local + "/sub", true);
            TTask.全タスク洗い替え(); // the task is due again
            Assert.True(Pass());

            Assert.Equal("changed", File.ReadAllText(Node(local, "a.txt")));
            // Deletions propagate: the single file and the whole sub folder are removed on the
            // node.
            Assert.False(File.Exists(Node(local, "gone.txt")));
            Assert.False(Directory.Exists(Node(local, "sub")));
        }

        [Fact]
        public void WrongPasswordIsLoggedAs401AndTheFileIsSentOnceItIsRight()
        {
            TestSupport.ResetData();
            SignIn("wrong");
            var local = CustomFolder("a.txt");
            Register(Upload(local));

            // The return value is ignored; this pass is only meant to record the 401.
            Pass();

            // 401 -> Proxy -> Operation.HandleTransferError (skip) -> LogDetail -> GetLogs.
            var logs = TestSupport.Core.Transfer.GetLogs(new[] { TransferLogKind.RepositoryError }, null, null, true, 0, 100);
            Assert.Contains(logs, log => log.RepositoryErrorCode == 401);
            // With the wrong password nothing is created on the node, not even the repository
            // folder.
            Assert.False(Directory.Exists(Path.Combine(TestSupport.WebDavStorage, _repo)));
            // A skipped item stays pending.
            SignIn(TestSupport.WebDavPassword);
            // No FileScan runs before this call, so the file can only come from the item left
            // pending by the first pass.
            Assert.True(MainLoop.FileTransferMethod(SettingManager.Load()));
            Assert.True(File.Exists(Node(local, "a.txt")));
        }

        [Fact]
        public void BreakFlagStopsTheTransferUntilResumed()
        {
            TestSupport.ResetData();
            SignIn(TestSupport.WebDavPassword);
            var local = CustomFolder("a.txt");
            Register(Upload(local));
            var setting = SettingManager.Load();
            // A single scan feeds both transfer calls, which reuse the same loaded setting.
            MainLoop.FileScan(setting);

            TestSupport.Core.Transfer.SuspendWork();
            // While suspended, the transfer returns false and sends nothing.
            Assert.False(MainLoop.FileTransferMethod(setting));
            Assert.False(Directory.Exists(Path.Combine(TestSupport.WebDavStorage, _repo)));

            TestSupport.Core.Transfer.ResumeWork();
            Assert.True(MainLoop.FileTransferMethod(setting));
            Assert.True(File.Exists(Node(local, "a.txt")));
        }

        /// <summary>
        /// Mirrors one Execute step in order: load settings, scan, then transfer; the transfer's
        /// result is returned.
        /// </summary>
        private static bool Pass()
        {
            var setting = SettingManager.Load();
            MainLoop.FileScan(setting);
            return MainLoop.FileTransferMethod(setting);
        }

        private void SignIn(string password)
        {
            // The node URL comes from TestSupport and the repository id is this test's own, so the
            // test writes only into its own node folder.
            TestSupport.Core.Config.Account = new Account { Credential = Basic(password), Node = TestSupport.WebDavUrl };
            TestSupport.Core.Config.RepositoryId = _repo;
        }

        private static string Basic(string password)
        {
            // For user "u" and password "p" this gives "Basic dTpw", the Base64 of "u:p".
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(TestSupport.WebDavUser + ":" + password));
        }

        private static Task Upload(string custom, params Location[] more)
        {
            // A repeating upload task with interval 60; the custom folder is always the first
            // location, extra locations follow.
            var task = new Task { Direction = DirectionKind.Upload, Continuity = ContinuityKind.Multiple, Interval = 60 };
            task.Locations.Add(new Location { Kind = LocationKind.Custom, Label = "custom", LocalPath = custom });
            foreach (var location in more) task.Locations.Add(location);
            return task;
        }

        private static void Register(params Task[] tasks)
        {
            // Each task is built before the whole array is handed to UpdateTasks.
            foreach (var task in tasks) TestSupport.Core.Operation.BuildTask(task);
            TestSupport.Core.Transfer.UpdateTasks(tasks);
        }

        /// <summary>
        /// A nested custom upload folder (lowercase, as the scan lowercases targets), with files
        /// holding their own relative paths.
        /// </summary>
        private string CustomFolder(params string[] files)
        {
            // The files sit one level down in "nested"; only the zdagent-<repo> parent is recorded
            // for cleanup.
            var folder = Path.Combine(Folder(Path.Combine(Path.GetTempPath(), "zdagent-" + _repo)), "nested");
            foreach (var file in files) Write(folder + "/" + file, file);
            return folder;
        }

        private string Folder(string path)
        {
            Directory.CreateDirectory(path);
            _dirs.Add(path);
            return path;
        }

        private static void Write(string path, string text)
        {
            // Creates missing parent folders so paths like "sub/b.txt" can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Where a file of the custom folder lands: TaskUpload names the drive record of '/' with the
        /// letter its drive-letter rule computes ('/' gives "O").
        /// </summary>
        private string Node(string custom, string file)
        {
            // For custom "/tmp/zdagent-t1a2b3c4/nested" and "a.txt" this gives
            // "root/O/tmp/zdagent-t1a2b3c4/nested/a.txt"; the leading slash is trimmed because
            // Path.Combine would otherwise drop the storage prefix for a rooted part.
            return Node("root/O/" + custom.TrimStart('/') + "/" + file);
        }

        private string Node(string path)
        {
            return Path.Combine(TestSupport.WebDavStorage, _repo, path);
        }

        private static void Dav(string method, string path, string body)
        {
            // The path is appended unescaped; Uri parsing escapes the space in "y y.txt".
            var request = (HttpWebRequest)WebRequest.Create(TestSupport.WebDavUrl + "/" + path);
            request.Method = method;
            request.Headers[HttpRequestHeader.Authorization] = Basic(TestSupport.WebDavPassword);
            // The bodies used here are ASCII, so the character count passed as length equals the
            // UTF-8 byte count.
            if (body != null) using (var stream = request.GetRequestStream()) stream.Write(Encoding.UTF8.GetBytes(body), 0, body.Length);
            // GetResponse throws on a failing status, so a failed MKCOL or PUT fails the test;
            // closing the response releases the connection.
            request.GetResponse().Close();
        }
    }
}
