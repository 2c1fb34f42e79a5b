/*
 * Sends each backend operation as an XML-over-HTTP POST. A BackendManager method fills a typed
 * request, and the matching Method subclass serializes it, posts it to a URL built from the
 * configured backend base and the core's version, and deserializes the typed response. Methods are
 * registered in the constructor and get the manager in Initialize, which must run before any call
 * because URLs and headers read Manager.Core. Headers stack through CreateWebRequest overrides:
 * PublicMethod adds application identity, and PrivateMethod adds the configured account's
 * credentials. HTTP failures surface as Error exceptions carrying a source kind and a code.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;

using At.Pkgs.Logging;
using Jp.Zendebex.Client.Core;
using Jp.Zendebex.Client.Core.Model;
using Jp.Zendebex.Client.Core.Backend;

namespace Jp.Zendebex.Client.Core
{
    /// <summary>
    /// Owns one instance of each backend method and exposes each as a plain synchronous call that
    /// returns only the useful part of the response.
    /// </summary>
    public class BackendManager : AbstractManager
    {
        /// <summary>
        /// Lets the manager hand itself to every registered method without knowing their request
        /// and response types.
        /// </summary>
        public interface Method
        {
            void Initialize(BackendManager manager);
        }

        /// <summary>
        /// Used only so Initialize can reach every method; the typed fields below point at the same
        /// instances for direct calls.
        /// </summary>
        private IList<Method> _methods;
        private PingMethod _ping;
        private UpdateCheckMethod _updateCheck;
        private AccountGetMethod _accountGet;
        private RepositoryCreateMethod _repositoryCreate;
        private RepositoryStatusMethod _repositoryStatus;
        private RepositoryUpdateMethod _repositoryUpdate;

        public BackendManager()
        {
            _methods = new List<Method>();
            _ping = Add(new PingMethod());
            _updateCheck = Add(new UpdateCheckMethod());
            _accountGet = Add(new AccountGetMethod());
            _repositoryCreate = Add(new RepositoryCreateMethod());
            _repositoryStatus = Add(new RepositoryStatusMethod());
            _repositoryUpdate = Add(new RepositoryUpdateMethod());
        }

        /// <summary>
        /// Returns its argument unchanged, so one expression both registers a method and stores it
        /// in its typed field; list order is the order Initialize visits them.
        /// </summary>
        protected MethodType Add<MethodType>(MethodType method) where MethodType : Method
        {
            _methods.Add(method);
            return method;
        }

        public override void Initialize(InstanceManager core)
        {
            base.Initialize(core);
            foreach (var method in _methods) {
                method.Initialize(this);
            }
        }

        public string Ping(string greeting)
        {
            var request = new PingMethod.Request();
            request.Greeting = greeting;
            var response = _ping.Call(request);
            return response.Greeting;
        }

        /// <summary>
        /// The request body carries no data, only the identity headers; the result is null when the
        /// response has no download attribute.
        /// </summary>
        public string UpdateCheck()
        {
            var request = new UpdateCheckMethod.Request();
            var response = _updateCheck.Call(request);
            return response.Download;
        }

        /// <summary>
        /// The credential is sent only as a header, because the request property is excluded from
        /// the XML.
        /// </summary>
        public Account AccountGet(string credential)
        {
            var request = new AccountGetMethod.Request();
            request.Credential = credential;
            var response = _accountGet.Call(request);
            return response.Account;
        }

        /// <summary>
        /// The account's credential and node travel as headers, not in the body, and the backend's
        /// new repository id is returned.
        /// </summary>
        public string RepositoryCreate(Account account)
        {
            var request = new RepositoryCreateMethod.Request();
            request.Account = account;
            var response = _repositoryCreate.Call(request);
            return response.RepositoryId;
        }

        /// <summary>
        /// Needs Config.Account to be set, because RepositoryStatusMethod adds the configured
        /// account's credentials and throws a 401 Error otherwise.
        /// </summary>
        public RepositoryStatus RepositoryStatus(string repositoryId)
        {
            var request = new RepositoryStatusMethod.Request();
            request.RepositoryId = repositoryId;
            var response = _repositoryStatus.Call(request);
            return response.Status;
        }

        /// <summary>
        /// The response has no content, so success is signalled only by not throwing; like
        /// RepositoryStatus, this needs Config.Account.
        /// </summary>
        public void RepositoryUpdate(Repository repository)
        {
            var request = new RepositoryUpdateMethod.Request();
            request.Repository = repository;
            _repositoryUpdate.Call(request);
        }

        public IList<Repository> RepositoryList()
        {
            return new List<Repository>();
        }

        public ErrorReaction ErrorReport(int errorCode)
        {
            return new ErrorReaction() {
                Silent = false,
                Kind = ErrorReactionKind.Skip,
            };
        }
    }
}

namespace Jp.Zendebex.Client.Core.Backend
{
    /// <summary>
    /// Transport for one backend operation: RequestType is written as the XML body, ResponseType is
    /// read from a successful response, and subclasses supply MethodPath and extra headers.
    /// </summary>
    public abstract class Method<RequestType, ResponseType> : BackendManager.Method
    {
        private Encoding _encoding;
        private System.Xml.Serialization.XmlSerializerNamespaces _namespaces;
        private System.Xml.Serialization.XmlSerializer _serializer;
        private System.Xml.Serialization.XmlSerializer _deserializer;
        private BackendManager _manager;

        public Method()
        {
            // UTF-8 without a byte order mark.
            _encoding = new UTF8Encoding(false);
            _namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xsi and xsd declarations to the root element.
            _namespaces.Add(string.Empty, string.Empty);
            _serializer = new System.Xml.Serialization.XmlSerializer(typeof(RequestType));
            _deserializer = new System.Xml.Serialization.XmlSerializer(typeof(ResponseType));
        }

        protected abstract string MethodPath {
            get;
        }

        public BackendManager Manager {
            get { return _manager; }
        }

        public virtual void Initialize(BackendManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// The writer is flushed but not closed, because closing it would also close the memory
        /// stream; the stream is left at its end, which is fine because Call only uses Length and
        /// WriteTo.
        /// </summary>
        protected System.IO.MemoryStream Serialize(RequestType request)
        {
            var memory = new System.IO.MemoryStream();
            var writer = new System.IO.StreamWriter(memory, _encoding);
            _serializer.Serialize(writer, request, _namespaces);
            writer.Flush();
            return memory;
        }

        protected ResponseType Deserialize(System.IO.Stream stream)
        {
            return (ResponseType) _deserializer.Deserialize(stream);
        }

        protected string MethodUrl {
            // No separator goes between the backend base and the major version, so Config.Backend
            // must end with a slash; for example base "B/", version 1.2 and path "ping" give
            // "B/1/2/ping".
            get { return string.Format("{0}{1}/{2}/{3}", Manager.Core.Config.Backend, Manager.Core.MajorVersion, Manager.Core.MinorVersion, MethodPath); }
        }

        protected virtual HttpWebRequest CreateWebRequest(RequestType request)
        {
            return (HttpWebRequest) WebRequest.Create(MethodUrl);
        }

        /// <summary>
        /// Serializes first so that ContentLength can be set from the buffered body; any Error
        /// thrown by a CreateWebRequest override, such as a missing account, is raised before a
        /// connection is opened.
        /// </summary>
        public ResponseType Call(RequestType request)
        {
            var reqmsg = Serialize(request);
            var httpreq = CreateWebRequest(request);
            // Two-minute limit, in milliseconds, for GetRequestStream and GetResponse.
            httpreq.Timeout = 120000;
            httpreq.Method = "POST";
            httpreq.ContentType = "text/xml";
            httpreq.ContentLength = reqmsg.Length;
            System.IO.Stream httpreqstm;
            HttpWebResponse httpres;
            try {
                httpreqstm = httpreq.GetRequestStream();
                reqmsg.WriteTo(httpreqstm);
                httpreqstm.Close();
                httpres = (HttpWebResponse) httpreq.GetResponse();
            } catch (WebException ex) {
                // Any failure where no HTTP status arrived, such as name resolution, connect or
                // timeout, is reported as code 503 whatever its cause.
                if (ex.Status != WebExceptionStatus.ProtocolError) {
                    throw new Error(503, "HTTP_TRANSPORT_FAILURE", ex);
                } else {
                    // With ProtocolError the server did answer with an error status; the response
                    // is read only for a header and the status, then closed.
                    httpres = (HttpWebResponse) ex.Response;
                    // The server may name which side produced the error; when this yields null,
                    // the error is attributed to the backend.
                    var errsrc = Kind<ErrorSourceKind>.FromName(httpres.Headers.Get("X-Application-ErrorSource"));
                    if (errsrc == null) errsrc = ErrorSourceKind.Backend;
                    // The HTTP status becomes the error code; for example, a 404 answer without a
                    // source header raises Error(Backend, 404, "HTTP_PROTOCOL_FAILURE").
                    int errcode = (int) httpres.StatusCode;
                    httpres.Close();
                    throw new Error(errsrc, errcode, "HTTP_PROTOCOL_FAILURE", ex);
                }
            }
            // The response body is parsed only on success; a body that does not match ResponseType
            // makes Deserialize throw, and the stream is closed either way.
            using (var resmsgstm = httpres.GetResponseStream()) {
                return Deserialize(resmsgstm);
            }
        }
    }

    /// <summary>
    /// Adds identity headers to every request of its subclasses: product, version code, owner and
    /// mode, taken from the core and its config.
    /// </summary>
    public abstract class PublicMethod<RequestType, ResponseType> : Method<RequestType, ResponseType>
    {
        protected override HttpWebRequest CreateWebRequest(RequestType request)
        {
            var httpreq = base.CreateWebRequest(request);
            httpreq.Headers.Add("X-Application-Product", Manager.Core.Product.Name);
            httpreq.Headers.Add("X-Application-VersionCode", Manager.Core.VersionCode);
            httpreq.Headers.Add("X-Application-OwnerId", Manager.Core.Config.OwnerId);
            httpreq.Headers.Add("X-Application-Mode", Manager.Core.Config.Mode);
            return httpreq;
        }
    }

    public class PingMethod : PublicMethod<PingMethod.Request, PingMethod.Response>
    {
        protected override string MethodPath {
            get { return "ping"; }
        }

        [System.Xml.Serialization.XmlRoot("PingRequest")]
        public class Request
        {
            private string _greeting;

            [System.Xml.Serialization.XmlAttribute("greeting")]
            public string Greeting {
                get { return _greeting; }
                set { _greeting = value; }
            }
        }

        [System.Xml.Serialization.XmlRoot("PingResponse")]
        public class Response
        {
            private string _greeting;

            [System.Xml.Serialization.XmlAttribute("greeting")]
            public string Greeting {
                get { return _greeting; }
                set { _greeting = value; }
            }
        }
    }

    /// <summary>
    /// Its request type has no members, so the body is just an empty UpdateCheckRequest root.
    /// </summary>
    public class UpdateCheckMethod : PublicMethod<UpdateCheckMethod.Request, UpdateCheckMethod.Response>
    {
        protected override string MethodPath {
            get { return "update.check"; }
        }

        [System.Xml.Serialization.XmlRoot("UpdateCheckRequest")]
        public class Request
        {
        }

        [System.Xml.Serialization.XmlRoot("UpdateCheckResponse")]
        public class Response
        {
            private string _download;

            [System.Xml.Serialization.XmlAttribute("download")]
            public string Download {
                get { return _download; }
                set { _download = value; }
            }
        }
    }

    /// <summary>
    /// Adds the configured account's credentials on top of the public headers; with no configured
    /// account it throws a 401 Error before anything is sent.
    /// </summary>
    public abstract class PrivateMethod<RequestType, ResponseType> : PublicMethod<RequestType, ResponseType>
    {
        protected override HttpWebRequest CreateWebRequest(RequestType request)
        {
            var httpreq = base.CreateWebRequest(request);
            var account = Manager.Core.Config.Account;
            if (account == null) throw new Error(401, "ACCOUNT_IS_EMPTY");
            httpreq.Headers.Add("X-Application-Credential", account.Credential);
            httpreq.Headers.Add("X-Application-Node", account.Node);
            return httpreq;
        }
    }

    /// <summary>
    /// Derives from PublicMethod, not PrivateMethod, and takes credential and node from the
    /// request's account instead of the configuration, so it does not need Config.Account; a
    /// missing request account gives a 400 Error.
    /// </summary>
    public class RepositoryCreateMethod : PublicMethod<RepositoryCreateMethod.Request, RepositoryCreateMethod.Response>
    {
        protected override string MethodPath {
            get { return "repository.create"; }
        }

        protected override HttpWebRequest CreateWebRequest(RepositoryCreateMethod.Request request)
        {
            var httpreq = base.CreateWebRequest(request);
            var account = request.Account;
            if (account == null) throw new Error(400, "INVALID_PARAMETER");
            httpreq.Headers.Add("X-Application-Credential", account.Credential);
            httpreq.Headers.Add("X-Application-Node", account.Node);
            return httpreq;
        }

        [System.Xml.Serialization.XmlRoot("RepositoryCreateRequest")]
        public class Request
        {
            private Account _account;

            /// <summary>
            /// Excluded from the body, so the serialized request is an empty
            /// RepositoryCreateRequest element and the account appears only in headers.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public Account Account {
                get { return _account; }
                set { _account = value; }
            }
        }

        [System.Xml.Serialization.XmlRoot("RepositoryCreateResponse")]
        public class Response
        {
            private string _repositoryId;

            [System.Xml.Serialization.XmlAttribute("repository_id")]
            public string RepositoryId {
                get { return _repositoryId; }
                set { _repositoryId = value; }
            }
        }
    }

    public class RepositoryUpdateMethod : PrivateMethod<RepositoryUpdateMethod.Request, RepositoryUpdateMethod.Response>
    {
        protected override string MethodPath {
            get { return "repository.update"; }
        }

        [System.Xml.Serialization.XmlRoot("RepositoryUpdateRequest")]
        public class Request
        {
            private Repository _repository;

            /// <summary>
            /// Serialized as a child element of the request root, so the whole repository travels
            /// in the body.
            /// </summary>
            [System.Xml.Serialization.XmlElement("Repository")]
            public Repository Repository {
                get { return _repository; }
                set { _repository = value; }
            }
        }

        [System.Xml.Serialization.XmlRoot("RepositoryUpdateResponse")]
        public class Response
        {
        }
    }

    public class AccountGetMethod : PublicMethod<AccountGetMethod.Request, AccountGetMethod.Response>
    {
        protected override string MethodPath {
            get { return "account.get"; }
        }

        protected override HttpWebRequest CreateWebRequest(AccountGetMethod.Request request)
        {
            var httpreq = base.CreateWebRequest(request);
            // The credential comes from the request, not from Config.Account, so this lookup works
            // without a configured account.
            httpreq.Headers.Add("X-Application-Credential", request.Credential);
            return httpreq;
        }

        [System.Xml.Serialization.XmlRoot("AccountGetRequest")]
        public class Request
        {
            private string _credential;

            [System.Xml.Serialization.XmlIgnore]
            public string Credential {
                get { return _credential; }
                set { _credential = value; }
            }
        }

        [System.Xml.Serialization.XmlRoot("AccountGetResponse")]
        public class Response
        {
            private Account _account;

            /// <summary>
            /// Read from the Account child element, and stays null when the response has none.
            /// </summary>
            [System.Xml.Serialization.XmlElement("Account")]
            public Account Account {
                get { return _account; }
                set { _account = value; }
            }
        }
    }

    /// <summary>
    /// Uses the configured account's credentials, while the repository id goes in the body as an
    /// attribute.
    /// </summary>
    public class RepositoryStatusMethod : PrivateMethod<RepositoryStatusMethod.Request, RepositoryStatusMethod.Response>
    {
        protected override string MethodPath {
            get { return "repository.status"; }
        }

        [System.Xml.Serialization.XmlRoot("RepositoryStatusRequest")]
        public class Request
        {
            private string _repositoryId;

            [System.Xml.Serialization.XmlAttribute("repository_id")]
            public string RepositoryId {
                get { return _repositoryId; }
                set { _repositoryId = value; }
            }
        }

        [System.Xml.Serialization.XmlRoot("RepositoryStatusResponse")]
        public class Response
        {
            private RepositoryStatus _status;

            [System.Xml.Serialization.XmlElement("Status")]
            public RepositoryStatus Status {
                get { return _status; }
                set { _status = value; }
            }
        }
    }
}
