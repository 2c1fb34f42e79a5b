using System;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.Core
{
    /// <summary>
    /// ErrorCode packs the source and an HTTP-like status, e.g. 1400 for a client-side 400; a bare
    /// status counts as the Client source. Detail is a fixed token such as INVALID_PARAMETER.
    /// </summary>
    public class Error : Exception
    {
        private int _errorCode;
        private string _detail;

        public Error(int status, string detail)
            : this(ErrorSourceKind.Client, status, detail, null)
        {
        }

        public Error(int status, string detail, Exception inner)
            : this(ErrorSourceKind.Client, status, detail, inner)
        {
        }

        public Error(ErrorSourceKind source, int status, string detail, Exception inner)
            : base(detail, inner)
        {
            _errorCode = source.ErrorCodeFromStatusCode(status);
            _detail = detail;
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }

        public string Detail
        {
            get { return _detail; }
        }
    }
}
