/*
 * Checks what the transfer agent gets through the Proxy: the static ProxyCore facade and
 * CoreProxyWrapper. The first test runs in the test domain, where Core is loaded, and reads Core's
 * account, database paths and error reaction through the Proxy. The second loads the Proxy in a
 * separate AppDomain whose folder has no Core. It runs a static method there and returns its
 * results as domain data, because values cannot be shared directly across the domain boundary.
 */
using System;
using System.IO;
using Jp.Zendebex.Client.Core.Model;
using TServiceCommon;
using Xunit;
using static Tests.TestSupport;
using ProxyCore = Jp.Zendebex.Client.Core.Proxy.Core;

namespace Tests
{
    public class ProxyTests
    {
        [Fact]
        public void TheAgentSeesTheCoresDatabasesAccountAndErrorReaction()
        {
            ResetData();
            Assert.Null(ProxyCore.Account);
            // Before an account is stored, both the facade and the wrapper return null.
            Assert.Null(CoreProxyWrapper.サーバID);
            Core.Config.Account = new Account() { Credential = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("user:pa:ss")), Node = "http://node/dav" };
            Assert.Equal("http://node/dav", CoreProxyWrapper.サーバのURL);
            Assert.Equal("user", CoreProxyWrapper.サーバID);
            // The credential is split at its first colon only, so "user:pa:ss" gives user "user"
            // and password "pa:ss".
            Assert.Equal("pa:ss", CoreProxyWrapper.サーバPASS);
            // Connection strings point into Core's current database folder, at master.db and
            // transaction.db.
            Assert.Contains(Path.Combine(Core.CurrentDatabasePath, "master.db"), ProxyCore.ConStrSetting);
            Assert.Contains(Path.Combine(Core.CurrentDatabasePath, "transaction.db"), ProxyCore.ConStrRecord);
            // Status 401 maps to a visible Skip.
            var reaction = CoreProxyWrapper.HandleTransferError(401);
            Assert.Equal(Jp.Zendebex.Client.Core.Proxy.ErrorReactionKind.Skip, reaction.Kind);
            Assert.False(reaction.Silent);
        }

        [Fact]
        public void WithoutTheCoreTheProxyFallsBackToItsDefaults()
        {
            // A domain whose folder holds the Proxy but not the Core.
            var folder = Path.Combine(Path.GetTempPath(), "proxy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Only the Proxy, its logging library and this test assembly are copied, so Core
            // cannot be resolved in the new domain.
            foreach (var name in new[] { "Jp.Zendebex.Client.Core.Proxy.dll", "At.Pkgs.Logging.dll", "Tests.dll" })
            {
                File.Copy(Path.Combine(Core.BinaryPath, name), Path.Combine(folder, name));
            }
            var domain = AppDomain.CreateDomain("proxy", null, new AppDomainSetup() { ApplicationBase = folder });
            try
            {
                // DoCallBack runs the static method inside the new domain.
                domain.DoCallBack(ReadProxyDefaults);
                Assert.Equal("Basic CHANGEME==|http://change.me/|Skip|False", domain.GetData("result"));
                Assert.StartsWith("Data Source=setting.db", (string) domain.GetData("setting"));
            }
            finally
            {
                // Unloading and deleting happen even when an assertion fails.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        private static void ReadProxyDefaults()
        {
            // Without Core, the account, the reaction to status 500 and the setting connection
            // string come from the Proxy's defaults.
            var reaction = ProxyCore.HandleTransferErrorStatus(500);
            AppDomain.CurrentDomain.SetData("result", string.Join("|", ProxyCore.Account.Credential, ProxyCore.Account.Node, reaction.Kind, reaction.Silent));
            AppDomain.CurrentDomain.SetData("setting", ProxyCore.ConStrSetting);
            // Logging must also work without Core.
            ProxyCore.LogFor("proxy").Debug("fallback");
        }
    }
}
