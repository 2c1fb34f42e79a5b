/*
 * Bridges the main form's embedded web browser and the application: it builds and shows local HTML
 * pages, runs script in the page, and lets callers start work on pool threads. Each Invoke* method
 * queues its synchronous twin through InvokeClientMethod and returns a token at once. The result
 * or error is later passed, with that token, to the ClientCallback script through InvokeScript,
 * which marshals onto the UI thread. Preferences live in a string dictionary mirrored into
 * application settings as JSON. The config, backend and transfer sub-clients share this object's
 * serializer and callback path.
 */
using Jp.Zendebex.Client.ControlPanel.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Jp.Zendebex.Client.Core;
using System.Runtime.InteropServices;
using Jp.Zendebex.Client.Core.Model;
using At.Pkgs.Logging;
using Newtonsoft.Json;
using System.Security;
using System.Diagnostics;
using System.IO;
using Ionic.Zip;
using System.Text.RegularExpressions;

namespace Jp.Zendebex.Client.ControlPanel
{
    [ComVisible(true)]
    public class Client
    {
        private Log _log;
        private MainForm _mainForm;
        private string _base;
        private string _clientLibrary;
        private string _clientBootstrap;
        private string _clientCallback;
        private JsonSerializerSettings _jsonSerializerSettings;
        private IDictionary<string, string> _preference;
        private ConfigClient _config;
        private BackendClient _backend;
        private TransferClient _transfer;

        public Client(MainForm mainForm)
        {
            _log = Program.Instance.Core.LogFor(this);
            _mainForm = mainForm;
            _base = Settings.Application_OfflineDocumentRoot;
            _clientLibrary = Resources.ClientLibrary;
            _clientBootstrap = Resources.ClientBootstrap;
            _clientCallback = Resources.ClientCallback;
            // Strict settings: unknown JSON members and reference loops throw instead of being
            // ignored, nulls and defaults are written, and no type names are emitted or read.
            _jsonSerializerSettings = new JsonSerializerSettings()
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                MissingMemberHandling = MissingMemberHandling.Error,
                ReferenceLoopHandling = ReferenceLoopHandling.Error,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                TypeNameHandling = TypeNameHandling.None,
                TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Full,
                ConstructorHandling = ConstructorHandling.Default,
            };
            // Preferences are parsed before the sub-clients are built, and SetPreference later
            // writes the whole dictionary back to this same setting.
            _preference = Deserialize<IDictionary<string, string>>(Settings.Application_Preference);
            // Each sub-client receives this instance and reaches Serialize and InvokeClientMethod
            // through it.
            _config = new ConfigClient(this);
            _backend = new BackendClient(this);
            _transfer = new TransferClient(this);
        }

        public Log Log
        {
            get { return _log; }
        }

        internal Settings Settings
        {
            get { return Settings.Default; }
        }

        public MainForm MainForm
        {
            get { return _mainForm; }
        }

        public string Base
        {
            get { return _base; }
        }

        public string ClientLibrary
        {
            get { return _clientLibrary; }
        }

        public string ClientBootstrap
        {
            get { return _clientBootstrap; }
        }

        public string ClientCallback
        {
            get { return _clientCallback; }
        }

        public IDictionary<string, string> Preference
        {
            get { return _preference; }
        }

        public ConfigClient Config
        {
            get { return _config; }
        }

        public BackendClient Backend
        {
            get { return _backend; }
        }

        public TransferClient Transfer
        {
            get { return _transfer; }
        }

        public string Serialize(object model)
        {
            return JsonConvert.SerializeObject(model, _jsonSerializerSettings);
        }

        public ModelType Deserialize<ModelType>(string json)
        {
            return JsonConvert.DeserializeObject<ModelType>(json, _jsonSerializerSettings);
        }

        /// <summary>
        /// Runs the delegate synchronously on the form's UI thread. If the form handle has not been
        /// created, or has been destroyed, the delegate is silently skipped.
        /// </summary>
        protected void InvokeForeground(MethodInvoker @delegate)
        {
            if (MainForm.IsHandleCreated)
            {
                MainForm.Invoke(@delegate);
            }
        }

        /// <summary>
        /// Arguments are serialized on the calling thread, and the script text is then evaluated as
        /// a function applied to them. For example, script "function(a,b){…}" with arguments ("x",
        /// 2) becomes (function(a,b){…}).apply(this, ["x",2]); in the page. Nothing runs if no
        /// document is loaded.
        /// </summary>
        protected void InvokeScript(string script, params object[] arguments)
        {
            string json = Serialize(arguments);
            InvokeForeground(() =>
            {
                HtmlDocument document = MainForm.WebBrowser.Document;
                if (document == null)
                {
                    return;
                }
                StringBuilder builder = new StringBuilder();
                builder.Append("(").Append(script).Append(")");
                builder.Append(".apply(this, ").Append(json).Append(");");
                document.InvokeScript("eval", new[] { builder.ToString() });
            });
        }

        /// <summary>
        /// HTMLページ読み込み直後に呼び出すと便利です
        /// </summary>
        public void Bootstrap()
        {
            // The library runs before the bootstrap script, and both get an empty argument array.
            InvokeScript(ClientLibrary);
            InvokeScript(ClientBootstrap);
        }

        /// <summary>
        /// デバッグログに出力します
        /// </summary>
        public void WriteLine(string message)
        {
            // Does nothing when no debug form exists.
            if (MainForm.DebugForm == null)
            {
                return;
            }
            MainForm.DebugForm.WriteLine(message);
        }

        /// <summary>
        /// バックグラウンドスレッドで実行するコードを指定します
        /// </summary>
        public string InvokeClientMethod(ClientMethodInvoker @delegate)
        {
            // A fresh GUID per call lets the callback script match each reply to its request.
            string token = Guid.NewGuid().ToString("D");
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // On success the reply is the token, two nulls for error code and detail, and
                    // then the result as a JSON string, which is serialized again inside the
                    // argument array.
                    InvokeScript(ClientCallback, token, null, null, Serialize(@delegate.Invoke()));
                }
                catch (Error e)
                {
                    // Error exceptions pass their own code and detail to the callback.
                    Log.Error(e);
                    InvokeScript(ClientCallback, token, e.ErrorCode, e.Detail, e.Message);
                }
                catch (Exception e)
                {
                    // Any other exception is logged and shown in the error form when one exists,
                    // then reported with code 1500 and detail 0.
                    Log.Error(e);
                    if (MainForm.ErrorForm != null)
                    {
                        MainForm.ErrorForm.InvokeShowDialog(e);
                    }
                    InvokeScript(ClientCallback, token, 1500, 0, e.Message);
                }
            });
            // Returned before the work item runs, so callers get the token immediately.
            return token;
        }

        /// <summary>
        /// バックグラウンドスレッドで実行するコードを指定します
        /// </summary>
        public string InvokeClientMethod(MethodInvoker @delegate)
        {
            // Adapts a void delegate; its reply carries a null result, which serializes as "null".
            return InvokeClientMethod(() =>
            {
                @delegate.Invoke();
                return null;
            });
        }

        /// <summary>
        /// 動作環境設定を確認します
        /// </summary>
        public bool HasPreference(string key)
        {
            return Preference.ContainsKey(key);
        }

        /// <summary>
        /// 動作環境設定を取得します
        /// </summary>
        public string GetPreference(string key)
        {
            // A missing key yields null rather than throwing.
            if (Preference.ContainsKey(key))
            {
                return Preference[key];
            }
            return null;
        }

        /// <summary>
        /// 動作環境設定を登録/上書きします
        /// </summary>
        public void SetPreference(string key, string value)
        {
            Preference[key] = value;
            // The whole dictionary is re-serialized into the setting on every change.
            Settings.Application_Preference = Serialize(Preference);
        }

        /// <summary>
        /// フォルダ選択ダイアログウィンドウを表示します
        /// </summary>
        public string SelectDirectory(string title)
        {
            // InvokeForeground blocks until the dialog closes, so directory is set before it is
            // returned. It stays null on cancel or when the form handle is missing.
            string directory = null;
            InvokeForeground(() =>
            {
                FolderBrowserDialog dialog = MainForm.FolderBrowserDialog;
                dialog.Description = title;
                if (dialog.ShowDialog(MainForm) == DialogResult.OK)
                {
                    directory = dialog.SelectedPath;
                }
            });
            return directory;
        }

        /// <summary>
        /// フォルダ選択ダイアログウィンドウを表示します
        /// </summary>
        public string InvokeSelectDirectory(string title)
        {
            return InvokeClientMethod(() => SelectDirectory(title));
        }

        /// <summary>
        /// 指定したWebサイトをブラウザで開きます
        /// </summary>
        public void LaunchWebBrowser(string url)
        {
            if (url == null)
            {
                throw new Error(400, "INVALID_PARAMETER");
            }
            if (!(url.StartsWith("http://") || url.StartsWith("https://")))
            {
                throw new Error(400, "INVALID_PARAMETER");
            }
            Process.Start(url);
        }

        /// <summary>
        /// 指定したWebサイトをブラウザで開きます
        /// </summary>
        public string InvokeLaunchWebBrowser(string url)
        {
            return InvokeClientMethod(() => LaunchWebBrowser(url));
        }

        /// <summary>
        /// HTML文書を組み立てます
        /// </summary>
        public string BuildHtml(string html, string argument)
        {
            // Every literal <head> tag, matched case-insensitively, gains the escaped argument as
            // data-argument and a base element pointing at the document root's absolute URI, so
            // relative links resolve under that root.
            string @base = PathExtension.GetAbsoluteUri(Base);
            html = Regex.Replace(html, "<head>", match => new StringBuilder()
                .Append("<head data-argument=\"").Append(SecurityElement.Escape(argument)).Append("\">")
                .Append("<base href=\"").Append(SecurityElement.Escape(@base)).Append("\"/>")
                .ToString(), RegexOptions.IgnoreCase);
            // Script tags written exactly as <script src="..."></script> are inlined from files
            // under the root, with '/' mapped to the platform separator. A source outside the root
            // or missing from disk removes the tag entirely.
            html = Regex.Replace(html, "<script src=\"(.*?)\"></script>", match =>
            {
                string src = match.Groups[1].Value;
                string path = Path.Combine(Base, src.Replace('/', Path.DirectorySeparatorChar));
                if (!IsUnderBase(path) || !File.Exists(path))
                {
                    return "";
                }
                return new StringBuilder()
                    .Append("<script>")
                    .Append(File.ReadAllText(path, Encoding.UTF8))
                    .Append("</script>")
                    .ToString();
            }, RegexOptions.IgnoreCase);
            return html;
        }

        /// <summary>
        /// ドキュメントルート配下のHTML文書を表示します
        /// </summary>
        public void Load(string path, string argument)
        {
            // An absolute path here replaces Base in Path.Combine, so the IsUnderBase check is
            // what keeps loads inside the root.
            path = Path.Combine(Base, path);
            if (!IsUnderBase(path) || !File.Exists(path))
            {
                throw new Error(404, "FILE_NOT_FOUND");
            }
            // A null argument becomes empty, so BuildHtml writes data-argument="".
            if (argument == null)
            {
                argument = "";
            }
            // The file is read and rewritten on the calling thread; only the DocumentText
            // assignment moves to the UI thread.
            string html = BuildHtml(File.ReadAllText(path, Encoding.UTF8), argument);
            InvokeForeground(() =>
            {
                MainForm.WebBrowser.DocumentText = html;
            });
        }

        private bool IsUnderBase(string path)
        {
            // Combining with "." and calling GetFullPath normalizes the root; a null Base falls
            // back to the current directory.
            string root = Path.GetFullPath(Path.Combine(Base ?? "", "."));
            // The trailing separator stops a sibling such as C:\docs2\a.html from matching the
            // root C:\docs. The prefix comparison ignores case.
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ドキュメントルート配下のHTML文書を表示します
        /// </summary>
        public string InvokeLoad(string path, string argument)
        {
            return InvokeClientMethod(() => Load(path, argument));
        }

        /// <summary>
        /// アプリケーションを終了します
        /// </summary>
        public void Exit()
        {
            // Closes the main form on the UI thread, or does nothing if its handle is gone.
            InvokeForeground(() =>
            {
                MainForm.Close();
            });
        }

        /// <summary>
        /// アプリケーションを終了します
        /// </summary>
        public string InvokeExit()
        {
            return InvokeClientMethod(() => Exit());
        }
    }
}
