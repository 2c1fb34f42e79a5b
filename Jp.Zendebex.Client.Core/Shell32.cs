/*
 * Exposes shell32 through P/Invoke: CSIDL folder identifiers and flags, DLL version lookup, and
 * folder path lookup by either CSIDL number or known-folder GUID. These are raw Windows calls. The
 * callers own buffer sizing, HRESULT checking and freeing of any returned memory.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Jp.Zendebex.Client.Core
{
    public static class Shell32
    {
        /// <summary>
        /// Folder identifiers are passed as nFolder to SHGetFolderPath. The folder id occupies the
        /// low byte, and the high byte holds the flags below.
        /// </summary>
        public const int CSIDL_ADMINTOOLS = 0x30;
        public const int CSIDL_ALTSTARTUP = 0x1d;
        public const int CSIDL_APPDATA = 0x1a;
        public const int CSIDL_BITBUCKET = 0xa;
        public const int CSIDL_CDBURN_AREA = 0x3b;
        public const int CSIDL_COMMON_ADMINTOOLS = 0x2f;
        public const int CSIDL_COMMON_ALTSTARTUP = 0x1e;
        public const int CSIDL_COMMON_APPDATA = 0x23;
        public const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;
        public const int CSIDL_COMMON_DOCUMENTS = 0x2e;
        public const int CSIDL_COMMON_FAVORITES = 0x1f;
        public const int CSIDL_COMMON_MUSIC = 0x35;
        public const int CSIDL_COMMON_OEM_LINKS = 0x3a;
        public const int CSIDL_COMMON_PICTURES = 0x36;
        public const int CSIDL_COMMON_PROGRAMS = 0x17;
        public const int CSIDL_COMMON_STARTMENU = 0x16;
        public const int CSIDL_COMMON_STARTUP = 0x18;
        public const int CSIDL_COMMON_TEMPLATES = 0x2d;
        public const int CSIDL_COMMON_VIDEO = 0x37;
        public const int CSIDL_COMPUTERSNEARME = 0x3d;
        public const int CSIDL_CONNECTIONS = 0x31;
        public const int CSIDL_CONTROLS = 3;
        public const int CSIDL_COOKIES = 0x21;
        public const int CSIDL_DESKTOP = 0;
        public const int CSIDL_DESKTOPDIRECTORY = 0x10;
        public const int CSIDL_DRIVES = 0x11;
        public const int CSIDL_FAVORITES = 6;
        /// <summary>
        /// These flags are ORed into a folder id, and CSIDL_FLAG_MASK (0xff00) separates them from
        /// it. For example, CSIDL_APPDATA | CSIDL_FLAG_CREATE gives 0x801a.
        /// </summary>
        public const int CSIDL_FLAG_CREATE = 0x8000;
        public const int CSIDL_FLAG_DONT_VERIFY = 0x4000;
        public const int CSIDL_FLAG_MASK = 0xff00;
        public const int CSIDL_FLAG_NO_ALIAS = 0x1000;
        public const int CSIDL_FLAG_PER_USER_INIT = 0x800;
        public const int CSIDL_FONTS = 20;
        public const int CSIDL_HISTORY = 0x22;
        public const int CSIDL_INTERNET = 1;
        public const int CSIDL_INTERNET_CACHE = 0x20;
        public const int CSIDL_LOCAL_APPDATA = 0x1c;
        public const int CSIDL_MYDOCUMENTS = 12;
        public const int CSIDL_MYMUSIC = 13;
        public const int CSIDL_MYPICTURES = 0x27;
        public const int CSIDL_MYVIDEO = 14;
        public const int CSIDL_NETHOOD = 0x13;
        public const int CSIDL_NETWORK = 0x12;
        public const int CSIDL_PERSONAL = 5;
        public const int CSIDL_PRINTERS = 4;
        public const int CSIDL_PRINTHOOD = 0x1b;
        public const int CSIDL_PROFILE = 40;
        public const int CSIDL_PROGRAM_FILES = 0x26;
        public const int CSIDL_PROGRAM_FILES_COMMON = 0x2b;
        public const int CSIDL_PROGRAM_FILES_COMMONX86 = 0x2c;
        public const int CSIDL_PROGRAM_FILESX86 = 0x2a;
        public const int CSIDL_PROGRAMS = 2;
        public const int CSIDL_RECENT = 8;
        public const int CSIDL_RESOURCES = 0x38;
        public const int CSIDL_RESOURCES_LOCALIZED = 0x39;
        public const int CSIDL_SENDTO = 9;
        public const int CSIDL_STARTMENU = 11;
        public const int CSIDL_STARTUP = 7;
        public const int CSIDL_SYSTEM = 0x25;
        public const int CSIDL_SYSTEMX86 = 0x29;
        public const int CSIDL_TEMPLATES = 0x15;
        public const int CSIDL_WINDOWS = 0x24;

        /// <summary>
        /// The caller must set cbSize to the size of DLLVERSIONINFO before the call. The function
        /// fills in the version fields and returns an HRESULT, where zero means success.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int DllGetVersion(ref DLLVERSIONINFO pdvi);

        /// <summary>
        /// pszPath must be given a capacity of at least MAX_PATH (260) characters before the call.
        /// The return value is an HRESULT, where zero means success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern int SHGetFolderPath(IntPtr hwndOwner,
            int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

        /// <summary>
        /// The GUID is marshalled by reference as the KNOWNFOLDERID. On success, pszPath points to
        /// a string allocated by the shell, which the caller must free with Marshal.FreeCoTaskMem
        /// after reading it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags,
            IntPtr hToken, out IntPtr pszPath);

        /// <summary>
        /// The field order and sizes follow the native DLLVERSIONINFO layout, so reordering or
        /// retyping these fields breaks marshalling.
        /// </summary>
        public struct DLLVERSIONINFO
        {
            public Int32 cbSize;
            public Int32 dwMajorVersion;
            public Int32 dwMinorVersion;
            public Int32 dwBuildNumber;
            public Int32 dwPlatformID;
        }
    }
}
