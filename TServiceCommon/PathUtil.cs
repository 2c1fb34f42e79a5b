/*
 * Splits slash-separated paths into a folder part and a final name, returned as a pair.
 */
namespace TServiceCommon
{
    using System;
    using System.Linq;
    using System.Text;
    
    public static class PathUtil
    {

        /// <summary>
        /// Splits a slash-separated path into folder and last segment, e.g. "a/b/c.txt" gives
        /// ("a/b/", "c.txt") and "a/b/" gives ("a/", "b").
        /// </summary>
        public static Jaldavan.Tuple<string, string> パスとファイル名を分ける(string path)
        {
            // A path without any '/' has no folder, so "c.txt" gives ("", "c.txt").
            if (path.Contains("/"))
            {
                var p = path;
                // Dropping a single trailing slash makes the last folder become the name.
                if (path[path.Length - 1] == '/')
                {
                    p = path.Substring(0, path.Length - 1);
                }
                var tokens = p.Split('/');
                var name = tokens[tokens.Length - 1];
                // Blanking the last token makes the rejoin end with "/", so the folder keeps its
                // trailing slash: tokens [a, b, c.txt] become [a, b, ""] and rejoin as "a/b/".
                tokens[tokens.Length - 1] = "";

                StringBuilder sb = new StringBuilder();

                foreach (var item in tokens)
                {
                    // The first token is appended without a separator, and every later token gets
                    // a "/" in front of it.
                    if (sb.Length == 0)
                    {
                        sb.Append(item);
                    }
                    else
                    {
                        sb.Append("/" + item);
                    }
                }

                return new Jaldavan.Tuple<string, string>(sb.ToString(), name);
            }
            else
            {
                return new Jaldavan.Tuple<string, string>("", path);
            }
        }
    }
}
