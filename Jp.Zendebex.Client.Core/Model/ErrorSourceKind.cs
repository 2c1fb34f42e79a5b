/*
 * Names where an error came from and gives each source a numeric code. That code is folded
 * together with a status code into one error number, while JSON carries the source by its name.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<ErrorSourceKind>))]
    public class ErrorSourceKind : Kind<ErrorSourceKind>
    {
        private Int32 _code;

        private ErrorSourceKind(Int32 code, String name)
            : base(name)
        {
            _code = code;
        }

        public Int32 Code
        {
            get { return _code; }
        }

        public Int32 ErrorCodeFromStatusCode(Int32 status)
        {
            // The source code times 1000 plus the status: Backend (2) with HTTP 404 gives 2404,
            // and Unknown (9) with 500 gives 9500.
            return Code*1000 + status;
        }

        public Int32 ErrorCodeFromStatusCode(HttpStatusCode status)
        {
            return ErrorCodeFromStatusCode((Int32) status);
        }

        public static readonly ErrorSourceKind Client = new ErrorSourceKind(1, "client");
        public static readonly ErrorSourceKind Backend = new ErrorSourceKind(2, "backend");
        public static readonly ErrorSourceKind Account = new ErrorSourceKind(3, "account");
        public static readonly ErrorSourceKind Node = new ErrorSourceKind(4, "node");
        public static readonly ErrorSourceKind Unknown = new ErrorSourceKind(9, "unknown");
    }
}
