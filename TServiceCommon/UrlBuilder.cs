/*
 * Builds a URI by appending path segments to a base string, putting a single slash between
 * segments and escaping '#', then parses the result.
 */
namespace TServiceCommon
{
    using System;
    using System.Linq;
    using System.Text;
    
    public class UrlBuilder
    {
        private StringBuilder _sb = new StringBuilder();

        public UrlBuilder(string baseuri)
        {
            _sb.Append(baseuri);
        }

        public void Add(string val)
        {
            var v = _sb.ToString();
            // Reads the last character even when val is empty, so the base must be non-empty.
            char last = v[v.Length - 1];
            if (!string.IsNullOrEmpty(val))
            {
                if (last != '/')
                {
                    _sb.Append("/");
                }
                // '#' becomes %23 so it is not read as the start of a fragment.
                _sb.Append(val.Replace("#", "%23"));
            }
        }

        public Uri ToUri()
        {
            return new Uri(_sb.ToString());
        }
    }
}
