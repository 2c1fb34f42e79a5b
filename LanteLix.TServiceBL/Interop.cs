/*
 * Looks up the filesystem paths of Windows shell folders through two Shell32 entry points and
 * returns them as key-path pairs. GetSpecialFolders walks every value of an enum it is given and
 * asks SHGetSpecialFolderPath for each CSIDL number, writing into one reused unmanaged buffer. It
 * keeps only the lookups that succeed. GetKnownFolders does the same for the twelve GUIDs in
 * KnownFolder through SHGetKnownFolderPath, copying each string the shell allocates and then
 * freeing it. ExceptionFolderEnum and SpecialFolderEnum hold CSIDL numbers with an int underlying
 * type, which the int cast in GetSpecialFolders needs, and the two enums share no value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LanteLix.TServiceBL
{

/// <summary>
/// GetKnownFolders passes each GUID as rfid to SHGetKnownFolderPath, and the GUID becomes the key
/// of its result pair; a field added here is not queried until a matching block is added there.
/// </summary>
public static class KnownFolder
{
    public static readonly Guid FOLDERID_Desktop            = new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641");
    public static readonly Guid FOLDERID_PublicDesktop      = new Guid("C4AA340D-F20F-4863-AFEF-F87EF2E6BA25");
    public static readonly Guid FOLDERID_Documents          = new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7");
    public static readonly Guid FOLDERID_PublicDocuments    = new Guid("ED4824AF-DCE4-45A8-81E2-FC7965083634");
    public static readonly Guid FOLDERID_Pictures           = new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB");
    public static readonly Guid FOLDERID_PublicPictures     = new Guid("B6EBFB86-6907-413C-9AF7-4FC2ABF07CC5");
    public static readonly Guid FOLDERID_Music              = new Guid("4BD8D571-6D19-48D3-BE97-422220080E43");
    public static readonly Guid FOLDERID_PublicMusic        = new Guid("3214FAB5-9757-4298-BB61-92A9DEAA44FF");
    public static readonly Guid FOLDERID_Videos             = new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC");
    public static readonly Guid FOLDERID_PublicVideos       = new Guid("2400183A-6185-49FB-A2D8-4A392A602BA3");
    public static readonly Guid FOLDERID_Downloads          = new Guid("374DE290-123F-4565-9164-39C4925E467B");
    public static readonly Guid FOLDERID_PublicDownloads    = new Guid("3D644C9B-1FB8-4f30-9B45-F670235F79C0");
}


public class Interop
{
    /// <summary>
    /// Writes the folder path as a null-terminated UTF-16 string into caller-owned memory at
    /// lpszPath and returns true on success. The caller must supply room for at least MAX_PATH
    /// (260) characters, and fCreate 0 asks the shell not to create a missing folder.
    /// </summary>
    [DllImport(dllName:"Shell32.dll", CharSet = CharSet.Unicode)]
    public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner,
        IntPtr lpszPath, int nFolder, int fCreate);

    /// <summary>
    /// Returns an HRESULT, which is 0 (S_OK) on success. The Guid is marshaled as a pointer to the
    /// struct. pszPath receives a string the shell allocates with CoTaskMemAlloc, which the caller
    /// owns and must free with CoTaskMemFree. Flags 0 and a zero token ask for the current user's
    /// default path.
    /// </summary>
    [DllImport(dllName:"shell32.dll")]
    public static extern int SHGetKnownFolderPath(
        [MarshalAs(UnmanagedType.LPStruct)]Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr pszPath);

    /// <summary>
    /// type must be an enum whose underlying type is int, because Enum.GetValues throws for
    /// non-enum types and unboxing to int fails for other underlying types. Values come back in
    /// ascending numeric order. Each value whose lookup returns false is left out, so the list can
    /// be shorter than the enum. For example, with typeof(SpecialFolderEnum), a successful lookup
    /// of CSIDL_PERSONAL adds the pair (5, that path).
    /// </summary>
    public static List<KeyValuePair<int, string>> GetSpecialFolders(Type type)
    {
        var lst = new List<KeyValuePair<int, string>>();
        // 520 bytes hold 260 UTF-16 characters, the MAX_PATH size the API expects. The one buffer
        // is reused for every value: each successful call overwrites it, so the string is copied
        // out before the next call.
        var buffer = Marshal.AllocHGlobal(520);
        try
        {
            foreach ( var item in Enum.GetValues(type))
            {
                if (SHGetSpecialFolderPath(IntPtr.Zero, buffer, (int)item, 0))
                {
                    lst.Add(new KeyValuePair<int, string>((int)item, Marshal.PtrToStringUni(buffer)));
                }
            }
        }
        finally
        {
            // Runs even if a lookup or cast throws, so the unmanaged buffer is released on every
            // path; the list built so far is then lost along with the exception.
            Marshal.FreeHGlobal(buffer);
        }
        return lst;
    }

    /// <summary>
    /// Queries each KnownFolder GUID once, in the order the fields are declared, and returns only
    /// the folders with an S_OK result, keyed by GUID. Every block reuses ptr, so each block's free
    /// has to run before the next call overwrites the pointer.
    /// </summary>
    public static List<KeyValuePair<Guid, string>> GetKnownFolders()
    {
        var lst = new List<KeyValuePair<Guid, string>>();
        IntPtr ptr;
        
        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_Desktop, 0, IntPtr.Zero, out ptr) == 0)
        {
            // The string is copied into managed memory right away; the shell's copy is then
            // released with CoTaskMemFree, which takes the null a failed call leaves as well.
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_Desktop, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_PublicDesktop, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_PublicDesktop, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_Documents, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_Documents, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_PublicDocuments, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_PublicDocuments, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_Pictures, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_Pictures, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_PublicPictures, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_PublicPictures, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_Music, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_Music, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_PublicMusic, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_PublicMusic, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_Videos, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_Videos, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_PublicVideos, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_PublicVideos, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_Downloads, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_Downloads, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        // Last query. There is no loop over KnownFolder, so a new folder needs its own block with
        // the same call, add and free.
        if (Interop.SHGetKnownFolderPath(KnownFolder.FOLDERID_PublicDownloads, 0, IntPtr.Zero, out ptr) == 0)
        {
            lst.Add(new KeyValuePair<Guid, string>(KnownFolder.FOLDERID_PublicDownloads, Marshal.PtrToStringUni(ptr)));
        }
        Marshal.FreeCoTaskMem(ptr);

        return lst;
    }
}

/// <summary>
/// CSIDL numbers for shell folders, none of which appear in SpecialFolderEnum. When this enum is
/// passed to GetSpecialFolders, every member, OTHER included, is sent to SHGetSpecialFolderPath,
/// and only those that resolve reach the result.
/// </summary>
public enum ExceptionFolderEnum
{
    /// <summary>インターネット</summary>
        CSIDL_INTERNET                  = 0x0001,
    /// <summary>スタートメニュー - Programs</summary>
        CSIDL_PROGRAMS                  = 0x0002,
    /// <summary>コントロールパネル</summary>
        CSIDL_CONTROLS                  = 0x0003,
    /// <summary>プリンタ</summary>
        CSIDL_PRINTERS                  = 0x0004,
    /// <summary>スタートメニュー - Startup</summary>
        CSIDL_STARTUP                   = 0x0007,
    /// <summary>スタートメニュー - Recent</summary>
        CSIDL_RECENT                    = 0x0008,
    /// <summary>スタートメニュー - SendTo</summary>
        CSIDL_SENDTO                    = 0x0009,
    /// <summary>ごみ箱</summary>
        CSIDL_BITBUCKET                 = 0x000a,
    /// <summary>スタートメニュー - Startmenu</summary>
        CSIDL_STARTMENU                 = 0x000b,
    /// <summary>マイコンピュータ</summary>
        CSIDL_DRIVES                    = 0x0011,
    /// <summary>ネットワークコンピュータ</summary>
        CSIDL_NETWORK                   = 0x0012,
    /// <summary>ネットワークショートカット</summary>
        CSIDL_NETHOOD                   = 0x0013,
    /// <summary>フォント</summary>
        CSIDL_FONTS                     = 0x0014,
    /// <summary>ShellNew （テンプレート）</summary>
        CSIDL_TEMPLATES                 = 0x0015,
    /// <summary>全ユーザー - スタートメニュー - Startmenu</summary>
        CSIDL_COMMON_STARTMENU          = 0x0016,
    /// <summary>全ユーザー - スタートメニュー - Programs</summary>
        CSIDL_COMMON_PROGRAMS           = 0x0017,
    /// <summary>全ユーザー - スタートメニュー - Startup</summary>
        CSIDL_COMMON_STARTUP            = 0x0018,
    /// <summary>プリンタのショートカット</summary>
        CSIDL_PRINTHOOD                 = 0x001b,
    /// <summary>未定義</summary>
        CSIDL_ALTSTARTUP                = 0x001d,
    /// <summary>全ユーザー - 未定義</summary>
        CSIDL_COMMON_ALTSTARTUP         = 0x001e,
    /// <summary>Internet Explorer Temp Folder</summary>
        CSIDL_INTERNET_CACHE            = 0x0020,
    /// <summary>Internet Explorer Cookies</summary>
        CSIDL_COOKIES                   = 0x0021,
    /// <summary>Internet Explorer History</summary>
        CSIDL_HISTORY                   = 0x0022,
    /// <summary>Windows フォルダ</summary>
        CSIDL_WINDOWS                   = 0x0024,
    /// <summary>System フォルダ</summary>
        CSIDL_SYSTEM                    = 0x0025,
    /// <summary>Program Files フォルダ</summary>
        CSIDL_PROGRAM_FILES             = 0x0026,
    /// <summary>System フォルダ IA32 On WIN64</summary>
        CSIDL_SYSTEMX86                 = 0x0029,
    /// <summary>Program Files IA32 On WIN64</summary>
        CSIDL_PROGRAM_FILESX86          = 0x002a,
    /// <summary>Program Files\Common フォルダ</summary>
        CSIDL_PROGRAM_FILES_COMMON      = 0x002b,
    /// <summary>Program Files\Common IA32 On WIN64</summary>
        CSIDL_PROGRAM_FILES_COMMONX86   = 0x002c,
    /// <summary>全ユーザー - ShellNew （テンプレート）</summary>
        CSIDL_COMMON_TEMPLATES          = 0x002d,
    /// <summary>全ユーザー - Administrative Tools</summary>
        CSIDL_COMMON_ADMINTOOLS         = 0x002f,
    /// <summary>ユーザー - Administrative Tools</summary>
        CSIDL_ADMINTOOLS                = 0x0030,
    /// <summary>マイネットワークコンピュータ</summary>
        CSIDL_CONNECTIONS               = 0x0031,
    /// <summary>リソース (リソース.DLL)</summary>
        CSIDL_RESOURCES                 = 0x0038,
    /// <summary>リソース (ローカライズ済み)</summary>
        CSIDL_RESOURCES_LOCALIZED       = 0x0039,
    /// <summary>書き込みマジック用部品置き場への Link を持つ仮想フォルダ。</summary>
        CSIDL_CDBURN_AREA               = 0x003b,
    /// <summary>近くのコンピュータ</summary>
        CSIDL_COMPUTERSNEARME           = 0x003d,

    /// <summary>
    /// 9999 lies far above the other members, but GetSpecialFolders still passes it to the shell
    /// like any other value. It appears in the result only if that lookup succeeds.
    /// </summary>
    OTHER = 9999
}

/// <summary>
/// CSIDL numbers for per-user and all-users data folders such as documents, pictures, music and
/// application data, with an int underlying type as GetSpecialFolders requires.
/// </summary>
public enum SpecialFolderEnum{
    /// <summary>デスクトップ</summary>
        CSIDL_DESKTOP                   = 0x0000,
    /// <summary>マイドキュメント</summary>
        CSIDL_PERSONAL                  = 0x0005,
    /// <summary>お気に入り</summary>
        CSIDL_FAVORITES                 = 0x0006,
    /// <summary>マイミュージック</summary>
        CSIDL_MYMUSIC                   = 0x000d,
    /// <summary>マイビデオ</summary>
        CSIDL_MYVIDEO                   = 0x000e,
    /// <summary>デスクトップディレクトリ</summary>
        CSIDL_DESKTOPDIRECTORY          = 0x0010,
    /// <summary>全ユーザー - 共有デスクトップ</summary>
        CSIDL_COMMON_DESKTOPDIRECTORY   = 0x0019,
    /// <summary>アプリケーションデータ</summary>
        CSIDL_APPDATA                   = 0x001a,
    /// <summary>Application Data, non roaming</summary>
        CSIDL_LOCAL_APPDATA             = 0x001c,
    /// <summary>全ユーザー - Favorites</summary>
        CSIDL_COMMON_FAVORITES          = 0x001f,
    /// <summary>全ユーザー - Application Data</summary>
        CSIDL_COMMON_APPDATA            = 0x0023,
    /// <summary>マイピクチャ</summary>
        CSIDL_MYPICTURES                = 0x0027,
    /// <summary>全ユーザー - Documents</summary>
        CSIDL_COMMON_DOCUMENTS          = 0x002e,
    /// <summary>Music（全ユーザー共通）</summary>
        CSIDL_COMMON_MUSIC              = 0x0035,
    /// <summary>Pictures（全ユーザー共通）</summary>
        CSIDL_COMMON_PICTURES           = 0x0036,
    /// <summary>Video（全ユーザー共通）</summary>
        CSIDL_COMMON_VIDEO              = 0x0037
}

}
