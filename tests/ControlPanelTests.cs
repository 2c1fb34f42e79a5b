/*
 * Each test resets the data folder and builds a fresh MainForm, then drives its Client and that
 * Client's Config, Backend and Transfer clients, checking the results against the Core that
 * TestSupport exposes. Backend calls are pointed at an address with nothing listening, so network
 * failures come back as error codes without a server. Application settings are read and written
 * through the Settings.Default object of Program's assembly. For the Invoke methods, a converter
 * installed in JsonConvert.DefaultSettings records each argument array as it is serialized.
 * Dispose clears those global settings so later tests serialize normally.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Jp.Zendebex.Client.ControlPanel;
using Jp.Zendebex.Client.Core;
using Jp.Zendebex.Client.Core.Model;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The control panel as Program and MainForm join it: the page API is MainForm's Client and
    /// its Config, Backend and Transfer clients. Mono's WebBrowser has no engine (Document stays
    /// null), so the arguments sent to the callback script are observed where InvokeScript
    /// serializes them.
    /// </summary>
    public class ControlPanelTests : IDisposable
    {
        // Nothing listens there: backend calls fail as Error 1503 (client-side 503).
        private const string UnreachableBackend = "http://127.0.0.1:9/";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own form, which
        /// Dispose releases.
        /// </summary>
        private readonly MainForm _form;

        public ControlPanelTests()
        {
            // Data is reset before the form is built, so the form starts from empty databases and
            // no config.json.
            TestSupport.ResetData();
            // Sets Program.Instance and fills in the offline document root as a start does.
            if (Program.Instance == null) new Program();
            _form = new MainForm();
        }

        public void Dispose()
        {
            // DefaultSettings is process-wide; left set, the recorder from the callback test would
            // keep intercepting every later serialization.
            JsonConvert.DefaultSettings = null;
            _form.Dispose();
        }

        private Client Client
        {
            get { return _form.Client; }
        }

        private static ApplicationSettingsBase Settings
        {
            // Finds the Settings type by its full name in Program's assembly and reads its static
            // Default property; the result's indexer reads and writes settings by name.
            get { return (ApplicationSettingsBase) typeof(Program).Assembly.GetType("Jp.Zendebex.Client.ControlPanel.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        private static void SetBackend(string backend)
        {
            // Loads, edits and saves the whole client config, so the Client's next backend call
            // uses the new address.
            var config = TestSupport.Core.Config.LoadClientConfig();
            config.Backend = backend;
            TestSupport.Core.Config.SaveClientConfig(config);
        }

        [Fact]
        public void OwnerIdAndAccount_RegisterAccountErrorSurfaces()
        {
            var owner = Client.Config.GetOwnerId();
            // A lowercase GUID string of 36 characters; the repeated call returning the same value
            // shows the id is made once and kept.
            Assert.Matches("^[0-9a-f-]{36}$", owner);
            Assert.Equal(owner, Client.Config.GetOwnerId());
            Assert.Null(Client.Config.GetAccount());
            // The account is written through Core and read back through Client.Config, showing
            // that both use the same config.
            TestSupport.Core.Config.Account = new Account() { Credential = "Basic dTpw", Node = "http://127.0.0.1:9/dav" };
            Assert.Equal("http://127.0.0.1:9/dav", Client.Config.GetAccount().Node);

            SetBackend(UnreachableBackend);
            // The failed registration returns 1503 and leaves the stored credential unchanged.
            Assert.Equal(1503, Assert.Throws<Error>(() => Client.Config.RegisterAccount("Basic dXNlcjpwYXNzd29yZA==")).ErrorCode);
            Assert.Equal("Basic dTpw", Client.Config.GetAccount().Credential);
        }

        [Fact]
        public void RepositoryIdAndName()
        {
            TestSupport.Core.Config.RepositoryId = "r-1";
            Assert.Equal("r-1", Client.Config.GetRepositoryId());
            Client.Config.SetRepositoryName("バックアップ");
            Assert.Equal("バックアップ", Client.Config.GetRepositoryName());
        }

        [Fact]
        public void RegisteredTasksAreListed()
        {
            SetBackend(UnreachableBackend);
            TestSupport.Core.Config.RepositoryId = "r-1";
            // The JSON has one custom location with a local path and one desktop location without
            // one.
            Client.Transfer.RegisterTasks("[{\"task_id\":\"1\",\"direction\":\"upload\",\"continuity\":\"multiple\",\"interval\":60,"
                + "\"locations\":[{\"kind\":\"custom\",\"label\":\"tmp\",\"local_path\":\"/tmp/cp\"},{\"kind\":\"desktop\",\"label\":\"デスクトップ\"}]}]");

            var task = Assert.Single(Client.Config.GetTasks());
            Assert.Equal("1", task.TaskId);
            Assert.Equal("r-1", task.RepositoryId);
            // The custom path "/tmp/cp" becomes "root/tmp/cp"; the desktop location gets the fixed
            // "home/desktop".
            Assert.Equal(new[] { "root/tmp/cp", "home/desktop" }, task.Locations.Select(location => location.RepositoryPath));
            // The repository update failed on the unreachable backend and was only marked.
            Assert.True(TestSupport.Core.Config.RepositoryDegraded);
        }

        [Fact]
        public void RepositoryStatusErrorSurfaces()
        {
            // With no account the call fails before any traffic.
            SetBackend(UnreachableBackend);
            TestSupport.Core.Config.RepositoryId = "r-1";
            // No account is stored, so the call fails with 1401 even though a backend address is
            // set.
            Assert.Equal(1401, Assert.Throws<Error>(() => Client.Backend.GetRepositoryStatus()).ErrorCode);
        }

        [Fact]
        public void TransferClientCalls()
        {
            // A download must be one-shot: the whole list is refused and nothing is stored.
            var error = Assert.Throws<Error>(() => Client.Transfer.RegisterTasks(
                "[{\"task_id\":\"t1\",\"direction\":\"download\",\"continuity\":\"multiple\",\"repository_id\":\"r-1\",\"locations\":[]}]"));
            Assert.Equal(1400, error.ErrorCode);
            // The one invalid task makes the whole list fail before anything is stored, so
            // GetTasks stays empty.
            Assert.Equal("INVALID_PARAMETER", error.Detail);
            Assert.Empty(Client.Config.GetTasks());
            // An unknown member raises JsonSerializationException rather than an Error, so the
            // Client's deserializer rejects members it does not know.
            Assert.Throws<JsonSerializationException>(() => Client.Transfer.RegisterTasks("[{\"unknown\":1}]"));

            Assert.NotNull(Client.Transfer.GetStatus());
            // Kinds and dates are passed as JSON text, with "null" for an open date; then
            // newest-first, offset 0 and count 10. A fresh database holds no logs.
            Assert.Empty(Client.Transfer.GetLogs("[\"local_error\",\"repository_error\"]", "\"2000-01-01T00:00:00\"", "null", true, 0, 10));
        }

        [Fact]
        public void PreferencesPersistInTheSetting()
        {
            // A random key cannot collide with preferences already stored in the shared settings.
            var key = Guid.NewGuid().ToString("N");
            Assert.False(Client.HasPreference(key));
            Assert.Null(Client.GetPreference(key));
            Client.SetPreference(key, "値");
            Assert.True(Client.HasPreference(key));
            Assert.Equal("値", Client.GetPreference(key));
            // A new Client parses the stored setting.
            Assert.Contains(key, (string) Settings["Application_Preference"]);
            // A second Client over the same form gets the value only by parsing the
            // Application_Preference setting.
            Assert.Equal("値", new Client(_form).GetPreference(key));
        }

        [Fact]
        public void LoadBuildsTheInitialViewInsideTheRoot()
        {
            var root = Client.Base;
            // The root is the html folder next to the binaries and ends with a separator.
            Assert.Equal(Path.Combine(TestSupport.Core.BinaryPath, "html") + Path.DirectorySeparatorChar, root);
            var view = (string) Settings["Application_InitialView"];
            // The argument <"a&b'> must come out HTML-escaped as &lt;&quot;a&amp;b&apos;&gt;
            // inside data-argument.
            var html = Client.BuildHtml(File.ReadAllText(Path.Combine(root, view)), "<\"a&b'>");
            Assert.Contains("<head data-argument=\"&lt;&quot;a&amp;b&apos;&gt;\"><base href=\"" + new Uri(root).AbsoluteUri + "\"/>", html);
            // Local script files are inlined as their full text.
            Assert.Contains("<script>" + File.ReadAllText(Path.Combine(root, "index.js")) + "</script>", html);
            // Script tags whose file is missing or outside the root are dropped.
            Assert.Equal("<p>", Client.BuildHtml("<script src=\"missing.js\"></script><p><script src=\"../Tests.dll\"></script>", null));

            // A missing file and a path that leaves the root both fail with 1404.
            Assert.Equal(1404, Assert.Throws<Error>(() => Client.Load("missing.html", null)).ErrorCode);
            Assert.Equal(1404, Assert.Throws<Error>(() => Client.Load("../Tests.dll", null)).ErrorCode);
            _form.Show();
            // The only check is that loading the initial view throws nothing.
            Client.Load(view, null);
        }

        [Fact]
        public void LaunchWebBrowserTakesOnlyHttp()
        {
            Assert.Equal(1400, Assert.Throws<Error>(() => Client.LaunchWebBrowser("file:///etc/passwd")).ErrorCode);
            // Both a non-http scheme and null are refused with 1400.
            Assert.Equal(1400, Assert.Throws<Error>(() => Client.LaunchWebBrowser(null)).ErrorCode);
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            _form.Show();
            Client.Exit();
            // Exit closes the shown form, which disposes it.
            Assert.True(_form.IsDisposed);
        }

        [Fact]
        public void DebugWindowFollowsItsSetting()
        {
            Assert.False(_form.DebugForm.Visible);
            // Changing the setting alone toggles the window's visibility.
            Settings["DebugForm_Visible"] = true;
            try
            {
                Assert.True(_form.DebugForm.Visible);
            }
            finally
            {
                // The setting is shared by all tests, so it is restored even when the assertion
                // fails.
                Settings["DebugForm_Visible"] = false;
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            using (var about = new AboutForm())
            {
                Assert.Contains("バージョン " + TestSupport.Core.Version, about.Content);
            }
        }

        [Fact]
        public void InvokeReturnsATokenAndSendsTheOutcomeToTheCallback()
        {
            var recorder = new CallbackRecorder();
            // Client's serializer settings are applied over these, so the recorder sees the
            // argument arrays InvokeScript serializes.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings() { Converters = { recorder } };
            _form.Show();
            Client.Config.SetRepositoryName("名前");

            var token = Client.Config.InvokeGetRepositoryName();
            // The callback gets the token, no error code, no detail, and the result as JSON text:
            // the name 名前 arrives quoted as "\"名前\"".
            Assert.Equal(new object[] { token, null, null, "\"名前\"" }, recorder.Wait(token));
            token = Client.InvokeLaunchWebBrowser("ftp://example");
            // A refused call sends 1400 and "INVALID_PARAMETER" in both the detail and the message
            // positions.
            Assert.Equal(new object[] { token, 1400, "INVALID_PARAMETER", "INVALID_PARAMETER" }, recorder.Wait(token));

            // Any other exception shows the error window first (closed here), then reports 1500.
            var timer = new Timer() { Interval = 50 };
            // Ticks run on the UI thread while Wait pumps messages. Each tick closes the error
            // window once it is visible, so the call can go on to report.
            timer.Tick += (sender, @event) =>
            {
                if (_form.ErrorForm.Visible) _form.ErrorForm.Close();
            };
            timer.Start();
            token = Client.Transfer.InvokeRegisterTasks("[{\"unknown\":1}]");
            var arguments = recorder.Wait(token);
            timer.Dispose();
            // Only the token, the code 1500 and the third argument 0 are compared; the rest of the
            // array is not checked.
            Assert.Equal(new object[] { token, 1500, 0 }, arguments.Take(3));
            Assert.Contains("JsonSerializationException", _form.ErrorForm.Content);
        }

        /// <summary>
        /// A write-only converter for object[]. It records each array and then writes it as usual,
        /// so the JSON the script receives is unchanged.
        /// </summary>
        private class CallbackRecorder : JsonConverter
        {
            /// <summary>
            /// A BlockingCollection, so that Wait can take with a short timeout while calls are
            /// added during message pumping.
            /// </summary>
            private readonly BlockingCollection<object[]> _calls = new BlockingCollection<object[]>();

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(object[]);
            }

            public override bool CanRead
            {
                // With CanRead false, Newtonsoft never uses this converter to deserialize, so
                // ReadJson is not reached.
                get { return false; }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                _calls.Add((object[]) value);
                writer.WriteStartArray();
                // Each element goes back through the same serializer, so it gets the normal
                // settings.
                foreach (var item in (object[]) value) serializer.Serialize(writer, item);
                writer.WriteEndArray();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Pumps this thread's messages, as the callback runs through Invoke on the form's
            /// thread, until the arguments for the token arrive.
            /// </summary>
            public object[] Wait(string token)
            {
                // The wait gives up after 20 seconds and throws TimeoutException carrying the
                // token.
                var until = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < until)
                {
                    Application.DoEvents();
                    object[] call;
                    // Each pass pumps messages once and then waits up to 20 ms. Arrays for other
                    // tokens are taken and dropped, not put back.
                    if (_calls.TryTake(out call, 20) && (string) call[0] == token) return call;
                }
                throw new TimeoutException(token);
            }
        }
    }
}
