/*
 * Joins strings and 64-bit integers into one comma-separated text, putting a comma before each
 * appended value except the first.
 */
using System;
using System.Linq;
using System.Text;

namespace Jp.Zendebex.Client.Core.Transfer
{
    public class CommaStringBuilder
    {
        private readonly StringBuilder _sb = new StringBuilder(4000);
    
        public void Append(String value)
        {
            // An empty buffer means nothing was written yet, so no comma is added. Appending ""
            // first leaves it empty, so the next value also gets no comma.
            if (_sb.Length != 0)
            {
                _sb.Append(",");
            }
            _sb.Append(value);
        }

        public void Append(Int64 value)
        {
            Append(value.ToString());
        }

        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
