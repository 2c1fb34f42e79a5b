// Stand-in for the product's backend API server (its own cloud service, which cannot be had): a small
// working server answering the six XML methods the Core posts to {Backend}{Major}/{Minor}/{method}.
// Accounts and the newest version come from an accounts file, repositories are kept in a state file;
// the request and response bodies are the Core's own classes, so the wire shape is the Core's.
//   mono bin/BackendStub.exe <port> <accounts-file> [state-file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Jp.Zendebex.Client.Core.Backend;
using Jp.Zendebex.Client.Core.Model;
using Newtonsoft.Json;

namespace BackendStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: mono bin/BackendStub.exe <port> <accounts-file> [state-file]");
                return 2;
            }
            var server = new BackendServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null);
            server.Start();
            Console.WriteLine("backend at http://127.0.0.1:{0}/api/", args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// The accounts file, e.g. {"accounts": [{"user": "user", "password": "password", "node":
    /// "http://127.0.0.1:18081/dav", "storage": "/tmp/zendebex-webdav/storage", "quota": 1073741824}],
    /// "newest": {"version": "1.1.0.0", "download": "http://..."}}. Storage is the folder on disk the
    /// node URL serves. It is read afresh for every request.
    /// </summary>
    public class Settings
    {
        public List<AccountSetting> Accounts = new List<AccountSetting>();
        public NewestSetting Newest;
    }

    public class AccountSetting
    {
        public string User;
        public string Password;
        public string Node;
        public string Storage;
        public long Quota;

        public string Credential
        {
            get { return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(User + ":" + Password)); }
        }
    }

    public class NewestSetting
    {
        public string Version;
        public string Download;
    }

    /// <summary>
    /// The state file: every repository made, with the user of its account and the repository last sent
    /// by repository.update.
    /// </summary>
    [XmlRoot("State")]
    public class State
    {
        [XmlElement("Entry")]
        public List<StateEntry> Entries = new List<StateEntry>();
    }

    public class StateEntry
    {
        [XmlAttribute("repository_id")]
        public string RepositoryId;

        [XmlAttribute("user")]
        public string User;

        [XmlElement("Repository")]
        public Repository Repository;
    }

    /// <summary>
    /// An HTTP error answer; ErrorSource goes into X-Application-ErrorSource, which the Core turns into
    /// the error code's source (account 401 gives 3401).
    /// </summary>
    public class HttpError : Exception
    {
        public readonly int Status;
        public readonly string ErrorSource;

        public HttpError(int status, string source)
        {
            Status = status;
            ErrorSource = source;
        }
    }

    /// <summary>
    /// Serves POST http://127.0.0.1:port/[prefix/]major/minor/method, one request at a time.
    /// </summary>
    public class BackendServer
    {
        private readonly int _port;
        private readonly string _accountsFile;
        private readonly string _stateFile;
        private readonly State _state;
        private HttpListener _listener;
        private Thread _thread;

        public BackendServer(int port, string accountsFile, string stateFile)
        {
            _port = port;
            _accountsFile = accountsFile;
            _stateFile = stateFile;
            _state = new State();
            if (stateFile != null && File.Exists(stateFile))
            {
                using (var stream = File.OpenRead(stateFile)) _state = (State) new XmlSerializer(typeof(State)).Deserialize(stream);
            }
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", _port));
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var segments = request.Url.AbsolutePath.Trim('/').Split('/');
                if (request.HttpMethod != "POST" || segments.Length < 3
                    || !int.TryParse(segments[segments.Length - 3], out _)
                    || !int.TryParse(segments[segments.Length - 2], out _))
                    throw new HttpError(404, "backend");
                Write(response, Answer(segments[segments.Length - 1], request));
            }
            catch (HttpError error)
            {
                response.StatusCode = error.Status;
                response.Headers.Add("X-Application-ErrorSource", error.ErrorSource);
            }
            catch (Exception error)
            {
                Console.Error.WriteLine(error);
                response.StatusCode = 500;
                response.Headers.Add("X-Application-ErrorSource", "backend");
            }
            Console.WriteLine("{0} {1} {2}", request.HttpMethod, request.Url.AbsolutePath, response.StatusCode);
            response.Close();
        }

        private object Answer(string method, HttpListenerRequest request)
        {
            switch (method)
            {
                case "ping":
                    return new PingMethod.Response() { Greeting = Read<PingMethod.Request>(request).Greeting };
                case "update.check":
                {
                    Read<UpdateCheckMethod.Request>(request);
                    var newest = LoadSettings().Newest;
                    var answer = new UpdateCheckMethod.Response();
                    if (newest != null && new Version(newest.Version) > new Version(request.Headers["X-Application-VersionCode"]))
                        answer.Download = newest.Download;
                    return answer;
                }
                case "account.get":
                {
                    Read<AccountGetMethod.Request>(request);
                    var account = Authenticate(request);
                    return new AccountGetMethod.Response() { Account = new Account() { Credential = account.Credential, Node = account.Node } };
                }
                case "repository.create":
                {
                    Read<RepositoryCreateMethod.Request>(request);
                    var account = Authenticate(request);
                    var entry = new StateEntry() { RepositoryId = Guid.NewGuid().ToString("D"), User = account.User };
                    _state.Entries.Add(entry);
                    SaveState();
                    return new RepositoryCreateMethod.Response() { RepositoryId = entry.RepositoryId };
                }
                case "repository.update":
                {
                    var repository = Read<RepositoryUpdateMethod.Request>(request).Repository;
                    var account = Authenticate(request);
                    var entry = Find(account, repository == null ? null : repository.RepositoryId);
                    entry.Repository = repository;
                    SaveState();
                    return new RepositoryUpdateMethod.Response();
                }
                case "repository.status":
                {
                    var repositoryId = Read<RepositoryStatusMethod.Request>(request).RepositoryId;
                    var account = Authenticate(request);
                    var entry = Find(account, repositoryId);
                    var status = new RepositoryStatus();
                    status.Quota = account.Quota;
                    status.Used = SizeOf(account.Storage);
                    status.Size = SizeOf(Path.Combine(account.Storage, entry.RepositoryId));
                    return new RepositoryStatusMethod.Response() { Status = status };
                }
                default:
                    throw new HttpError(404, "backend");
            }
        }

        private Settings LoadSettings()
        {
            return JsonConvert.DeserializeObject<Settings>(File.ReadAllText(_accountsFile, Encoding.UTF8));
        }

        private AccountSetting Authenticate(HttpListenerRequest request)
        {
            var credential = request.Headers["X-Application-Credential"];
            var account = LoadSettings().Accounts.FirstOrDefault(a => a.Credential == credential);
            if (account == null) throw new HttpError(401, "account");
            return account;
        }

        private StateEntry Find(AccountSetting account, string repositoryId)
        {
            var entry = _state.Entries.FirstOrDefault(e => e.RepositoryId == repositoryId && e.User == account.User);
            if (entry == null) throw new HttpError(404, "backend");
            return entry;
        }

        private static long SizeOf(string folder)
        {
            if (!Directory.Exists(folder)) return 0;
            return new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
        }

        private void SaveState()
        {
            if (_stateFile == null) return;
            using (var stream = File.Create(_stateFile)) new XmlSerializer(typeof(State)).Serialize(stream, _state);
        }

        private static T Read<T>(HttpListenerRequest request)
        {
            return (T) new XmlSerializer(typeof(T)).Deserialize(request.InputStream);
        }

        private static void Write(HttpListenerResponse response, object answer)
        {
            // Like the Core's requests: UTF-8 without a byte order mark, no xsi/xsd declarations.
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var memory = new MemoryStream();
            var writer = new StreamWriter(memory, new UTF8Encoding(false));
            new XmlSerializer(answer.GetType()).Serialize(writer, answer, namespaces);
            writer.Flush();
            response.ContentType = "text/xml";
            response.ContentLength64 = memory.Length;
            memory.WriteTo(response.OutputStream);
        }
    }
}
