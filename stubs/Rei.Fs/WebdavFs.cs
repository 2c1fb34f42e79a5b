// Stand-in for the WebDAV client library Rei.Fs, which no package registry serves: a small working
// client over HttpWebRequest with only the members the project calls.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Rei.Fs.Webdav;

namespace Rei.Fs
{
    public class ResourceId
    {
        internal ResourceId(Uri uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// Absolute URI of the resource: the server's href resolved against the request URI, so
        /// scheme, host and port are spelled as the caller spelled them. Collections keep the
        /// trailing slash the server returns.
        /// </summary>
        public Uri Uri { get; private set; }
    }

    public class ResourceInfo
    {
        internal ResourceInfo(ResourceId id, bool isCollection, long size, DateTime lastModifiedTime)
        {
            Id = id;
            IsCollection = isCollection;
            Size = size;
            LastModifiedTime = lastModifiedTime;
        }

        public ResourceId Id { get; private set; }
        public bool IsCollection { get; private set; }

        /// <summary>
        /// getcontentlength in bytes; -1 for a collection.
        /// </summary>
        public long Size { get; private set; }

        /// <summary>
        /// getlastmodified converted to local time; DateTime.MinValue when the server sends none.
        /// </summary>
        public DateTime LastModifiedTime { get; private set; }
    }

    /// <summary>
    /// Raised on HTTP 404.
    /// </summary>
    public class RemoteResourceNotFoundException : SimpleWebException
    {
        internal RemoteResourceNotFoundException(Uri uri, Exception inner)
            : base(404, "Remote resource not found: " + uri, inner)
        {
        }
    }

    /// <summary>
    /// Raised on HTTP 401.
    /// </summary>
    public class UnauthorizedException : SimpleWebException
    {
        internal UnauthorizedException(Uri uri, Exception inner)
            : base(401, "Unauthorized: " + uri, inner)
        {
        }
    }
}

namespace Rei.Fs.Webdav
{
    /// <summary>
    /// Raised for an HTTP status that is not a success and has no more specific exception.
    /// </summary>
    public class SimpleWebException : Exception
    {
        internal SimpleWebException(int statusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; private set; }
    }

    public class ConnectionSetting
    {
        internal string Authorization;

        public Uri TargetUri { get; set; }

        /// <summary>
        /// The credentials are sent preemptively as HTTP Basic auth on every request.
        /// </summary>
        public void SetUserPass(string user, string pass)
        {
            Authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass));
        }
    }

    public class WebdavFs
    {
        private const string PropfindBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
            + "<D:propfind xmlns:D=\"DAV:\"><D:prop><D:resourcetype/><D:getcontentlength/>"
            + "<D:getlastmodified/></D:prop></D:propfind>";

        private readonly ConnectionSetting _setting;

        public WebdavFs(ConnectionSetting setting)
        {
            _setting = setting;
        }

        public ResourceInfo GetInfo(Uri uri)
        {
            ResourceInfo[] infos = Propfind(uri, "0");
            if (infos.Length == 0)
                throw new SimpleWebException(207, "Empty PROPFIND response: " + uri, null);
            return infos[0];
        }

        /// <summary>
        /// Lists the children of a collection; the collection itself is left out.
        /// </summary>
        public ResourceInfo[] GetEntries(ResourceId id)
        {
            string self = PathKey(id.Uri);
            return Array.FindAll(Propfind(id.Uri, "1"), i => PathKey(i.Id.Uri) != self);
        }

        public void CreateCollection(ResourceId parent, string name)
        {
            Send(Create("MKCOL", Child(parent, name))).Close();
        }

        /// <summary>
        /// The bytes written are PUT to parent/name when the stream is closed, and the PUT's errors
        /// surface from Close. Closed before exactly size bytes were written, the upload is
        /// cancelled: nothing is sent and Close throws.
        /// </summary>
        public Stream OpenWrite(ResourceId parent, string name, long size)
        {
            return new PutStream(this, Child(parent, name), size);
        }

        /// <summary>
        /// Returns the GET response body; closing it releases the connection.
        /// </summary>
        public Stream OpenRead(Uri uri)
        {
            return Send(Create("GET", uri)).GetResponseStream();
        }

        public void Delete(ResourceId id)
        {
            Send(Create("DELETE", id.Uri)).Close();
        }

        private ResourceInfo[] Propfind(Uri uri, string depth)
        {
            HttpWebRequest request = Create("PROPFIND", uri);
            request.Headers["Depth"] = depth;
            request.ContentType = "application/xml; charset=utf-8";
            byte[] body = Encoding.UTF8.GetBytes(PropfindBody);
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
                s.Write(body, 0, body.Length);
            XmlDocument doc = new XmlDocument();
            using (HttpWebResponse response = Send(request))
            using (Stream s = response.GetResponseStream())
                doc.Load(s);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("D", "DAV:");
            XmlNodeList responses = doc.SelectNodes("/D:multistatus/D:response", ns);
            ResourceInfo[] infos = new ResourceInfo[responses.Count];
            for (int i = 0; i < infos.Length; i++)
            {
                XmlNode r = responses[i];
                // Apache spells escapes in lower case (%e6); upper case matches Uri's own spelling.
                string href = Regex.Replace(r.SelectSingleNode("D:href", ns).InnerText.Trim(),
                    "%[0-9a-fA-F]{2}", m => m.Value.ToUpperInvariant());
                // Only the path of the href is kept, so scheme, host and port stay the caller's.
                Uri resolved = new Uri(uri, new Uri(uri, href).AbsolutePath);
                XmlNode prop = r.SelectSingleNode("D:propstat[contains(D:status, ' 200')]/D:prop", ns);
                bool isCollection = prop != null && prop.SelectSingleNode("D:resourcetype/D:collection", ns) != null;
                string length = Text(prop, "D:getcontentlength", ns);
                string modified = Text(prop, "D:getlastmodified", ns);
                long size = isCollection ? -1 : (length == null ? 0 : long.Parse(length, CultureInfo.InvariantCulture));
                DateTime time = modified == null ? DateTime.MinValue : DateTime.ParseExact(modified, "r",
                    CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
                infos[i] = new ResourceInfo(new ResourceId(resolved), isCollection, size, time);
            }
            return infos;
        }

        private static string Text(XmlNode prop, string xpath, XmlNamespaceManager ns)
        {
            XmlNode node = prop == null ? null : prop.SelectSingleNode(xpath, ns);
            return node == null || node.InnerText.Trim().Length == 0 ? null : node.InnerText.Trim();
        }

        private static string PathKey(Uri uri)
        {
            return Uri.UnescapeDataString(uri.AbsolutePath).TrimEnd('/');
        }

        private static Uri Child(ResourceId parent, string name)
        {
            string s = parent.Uri.AbsoluteUri;
            return new Uri((s.EndsWith("/") ? s : s + "/") + Uri.EscapeDataString(name));
        }

        private HttpWebRequest Create(string method, Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.AllowAutoRedirect = false;
            if (_setting.Authorization != null)
                request.Headers[HttpRequestHeader.Authorization] = _setting.Authorization;
            return request;
        }

        /// <summary>
        /// Gets the response and maps a non-success HTTP status to the library's exceptions.
        /// Transport errors without a response propagate unchanged.
        /// </summary>
        private static HttpWebResponse Send(HttpWebRequest request)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                int code = (int)((HttpWebResponse)ex.Response).StatusCode;
                ex.Response.Close();
                throw Map(code, request.RequestUri, ex);
            }
            int status = (int)response.StatusCode;
            if (status >= 200 && status < 300)
                return response;
            response.Close();
            throw Map(status, request.RequestUri, null);
        }

        private static Exception Map(int code, Uri uri, Exception inner)
        {
            if (code == 404)
                return new RemoteResourceNotFoundException(uri, inner);
            if (code == 401)
                return new UnauthorizedException(uri, inner);
            return new SimpleWebException(code, "HTTP " + code + ": " + uri, inner);
        }

        /// <summary>
        /// Buffers the upload in a temporary file, so large files do not sit in memory, and PUTs it
        /// on Close. A stream that is never closed sends nothing; its file is deleted when collected.
        /// </summary>
        private class PutStream : FileStream
        {
            private readonly WebdavFs _fs;
            private readonly Uri _uri;
            private readonly long _size;
            private bool _sent;

            public PutStream(WebdavFs fs, Uri uri, long size)
                : base(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.DeleteOnClose)
            {
                _fs = fs;
                _uri = uri;
                _size = size;
            }

            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (disposing && !_sent)
                    {
                        _sent = true;
                        if (Length != _size) throw new IOException("The upload was cancelled: " + Length + " of " + _size + " bytes written.");
                        HttpWebRequest request = _fs.Create("PUT", _uri);
                        request.ContentLength = Length;
                        request.AllowWriteStreamBuffering = false;
                        Position = 0;
                        using (Stream s = request.GetRequestStream())
                            CopyTo(s);
                        Send(request).Close();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
    }
}
