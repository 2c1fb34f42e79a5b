using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BackendStub;
using Jp.Zendebex.Client.Core;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Core's backend jobs against the backend stand-in, started in-process on a free port with an
    /// accounts file, a state file and a storage folder of its own.
    /// </summary>
    public class BackendTests : IDisposable
    {
        /// <summary>
        /// 1 &lt;&lt; 30 bytes is 1 GiB, 1073741824.
        /// </summary>
        private const long Quota = 1L << 30;
        /// <summary>
        /// Written into the accounts file and expected back as Account.Node; these tests send no
        /// request to it.
        /// </summary>
        private const string Node = "http://127.0.0.1:18081/dav";
        /// <summary>
        /// The link UpdateCheck returns when the accounts file names a newer version.
        /// </summary>
        private const string Download = "http://127.0.0.1/download/next.exe";
        private readonly string _folder;
        private readonly BackendServer _server;

        public BackendTests()
        {
            TestSupport.ResetData();
            _folder = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Storage);
            // By default the newest version equals the running one, so no update is offered.
            WriteAccounts(Core.VersionCode);
            var port = FreePort();
            _server = new BackendServer(port, AccountsFile, StateFile);
            _server.Start();
            SetBackend(string.Format("http://127.0.0.1:{0}/api/", port));
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_folder, true);
        }

        private static InstanceManager Core
        {
            get { return TestSupport.Core; }
        }

        private string Storage
        {
            get { return Path.Combine(_folder, "storage"); }
        }

        private string AccountsFile
        {
            get { return Path.Combine(_folder, "accounts.json"); }
        }

        private string StateFile
        {
            get { return Path.Combine(_folder, "state.xml"); }
        }

        private void WriteAccounts(string newest)
        {
            // Serializes to
            // {"accounts":[{user,password,node,storage,quota}],"newest":{version,download}}.
            var accounts = new {
                accounts = new[] { new { user = "user", password = "password", node = Node, storage = Storage, quota = Quota } },
                newest = new { version = newest, download = Download },
            };
            File.WriteAllText(AccountsFile, JsonConvert.SerializeObject(accounts));
        }

        private static string Credential(string password)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:" + password));
        }

        private static void SetBackend(string url)
        {
            // Load, change and save, so the other client config fields are kept.
            var config = Core.Config.LoadClientConfig();
            config.Backend = url;
            Core.Config.SaveClientConfig(config);
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick an unused port; the listener is stopped again so the caller
            // can bind it or, as in the transport test, leave it unbound.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void PingEchoesTheGreeting()
        {
            Assert.Equal("hello", Core.Backend.Ping("hello"));
        }

        // The version code travels with all four parts: one revision up is newer, the same is not.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpdateCheckAnswersADownloadOnlyForANewerVersion(bool newer)
        {
            var version = new Version(Core.VersionCode);
            if (newer) version = new Version(version.Major, version.Minor, version.Build, version.Revision + 1);
            WriteAccounts(version.ToString());
            Assert.Equal(newer ? Download : null, Core.Backend.UpdateCheck());
        }

        [Fact]
        public void RegisterAccountStoresTheAccountAndKeepsItsRepository()
        {
            Core.Operation.RegisterAccount(Credential("password"));
            Assert.Equal(Credential("password"), Core.Config.Account.Credential);
            Assert.Equal(Node, Core.Config.Account.Node);
            var repositoryId = Core.Config.RepositoryId;
            Assert.NotNull(repositoryId);
            // A second registration must keep the repository id from the first.
            Core.Operation.RegisterAccount(Credential("password"));
            Assert.Equal(repositoryId, Core.Config.RepositoryId);
        }

        [Fact]
        public void RepositoryStatusGivesQuotaAccountUseAndRepositorySize()
        {
            Core.Operation.RegisterAccount(Credential("password"));
            var folder = Path.Combine(Storage, Core.Config.RepositoryId, "root");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[300]);
            // A file outside the repository counts only toward account use: Used is 300 + 200 =
            // 500, Size only 300.
            File.WriteAllBytes(Path.Combine(Storage, "other.bin"), new byte[200]);
            var status = Core.Backend.RepositoryStatus(Core.Config.RepositoryId);
            Assert.Equal(Quota, status.Quota);
            Assert.Equal(500, status.Used);
            Assert.Equal(300, status.Size);
        }

        // An unknown repository is the backend's 404: the error is swallowed and the flag stays set.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpdateRepositoryClearsDegradedOnlyWhenTheBackendTakesIt(bool known)
        {
            Core.Operation.RegisterAccount(Credential("password"));
            // "unknown" makes the backend answer 404 for the update.
            if (!known) Core.Config.RepositoryId = "unknown";
            Core.Config.RepositoryName = "test pc";
            Core.Operation.UpdateRepository();
            Assert.Equal(!known, Core.Config.RepositoryDegraded);
            // The state file records the name only when the backend accepted the update.
            Assert.Equal(known, File.ReadAllText(StateFile).Contains("name=\"test pc\""));
        }

        [Fact]
        public void WrongCredentialIsTheAccountsErrorAndStoresNothing()
        {
            var error = Assert.Throws<Error>(() => Core.Operation.RegisterAccount(Credential("wrong")));
            // A wrong password surfaces as 3401, and neither account nor repository id is stored.
            Assert.Equal(3401, error.ErrorCode);
            Assert.Null(Core.Config.Account);
            Assert.Null(Core.Config.RepositoryId);
        }

        [Fact]
        public void NothingListeningIsATransportFailure()
        {
            SetBackend(string.Format("http://127.0.0.1:{0}/api/", FreePort()));
            // A fresh free port has no listener, so Ping fails in transport with 1503.
            Assert.Equal(1503, Assert.Throws<Error>(() => Core.Backend.Ping("hello")).ErrorCode);
        }

        // The stand-in is listening, so any request would come back as the account's 401 (3401).
        [Fact]
        public void PrivateMethodWithoutAccountFailsBeforeAnyTraffic()
        {
            // ResetData left no account, so the call fails with 1401 and the ACCOUNT_IS_EMPTY
            // detail.
            var error = Assert.Throws<Error>(() => Core.Backend.RepositoryStatus("any"));
            Assert.Equal(1401, error.ErrorCode);
            Assert.Equal("ACCOUNT_IS_EMPTY", error.Detail);
        }
    }
}
