using System;
using System.Runtime.InteropServices;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.Core
{
    public class EnvironmentManager : AbstractManager
    {
        /// <summary>
        /// Returns null when the folder is not known on this machine.
        /// </summary>
        public string GetKnownFolderPath(KnownFolderKind kind)
        {
            IntPtr path;
            if (Shell32.SHGetKnownFolderPath(kind.FolderId, 0, IntPtr.Zero, out path) != 0) return null;
            try
            {
                return Marshal.PtrToStringUni(path);
            }
            finally
            {
                Marshal.FreeCoTaskMem(path);
            }
        }
    }
}
