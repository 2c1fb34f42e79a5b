using System;
using System.IO;

namespace Jp.Zendebex.Client.ControlPanel
{
    public static class PathExtension
    {
        /// <summary>
        /// The file URI of a local path, e.g. "C:\docs\" gives "file:///C:/docs/".
        /// </summary>
        public static string GetAbsoluteUri(string path)
        {
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }
    }
}
