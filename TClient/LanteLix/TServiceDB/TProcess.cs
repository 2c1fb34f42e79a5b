/*
 * Declares two enums with long as the underlying type. ItemEnum classifies an entry as machine,
 * root, directory or file. RootEnum gives every root kind a fixed number, grouped into separate
 * numeric ranges.
 */
using System.Data.SQLite;

namespace LanteLix.TServiceDB
{
    /// <summary>
    /// Values are implicit, so Machine=0, Root=1, Dir=2 and File=3; inserting or reordering members
    /// would change those numbers.
    /// </summary>
    public enum ItemEnum : long
    {
        Machine ,
        Root ,
        Dir ,
        File
    }

    public enum RootEnum : long
    {
        Machine = 0,
        /// <summary>
        /// Drive letters count up from 1 in alphabetical order, so a letter's value is its position
        /// in the alphabet: C is third and gets 3, Z gets 26.
        /// </summary>
        DriveA = 1,
        DriveB = 2,
        DriveC = 3,
        DriveD = 4,
        DriveE = 5,
        DriveF = 6,
        DriveG = 7,
        DriveH = 8,
        DriveI = 9,
        DriveJ = 10,
        DriveK = 11,
        DriveL = 12,
        DriveM = 13,
        DriveN = 14,
        DriveO = 15,
        DriveP = 16,
        DriveQ = 17,
        DriveR = 18,
        DriveS = 19,
        DriveT = 20,
        DriveU = 21,
        DriveV = 22,
        DriveW = 23,
        DriveX = 24,
        DriveY = 25,
        DriveZ = 26,
        /// <summary>
        /// Values 27 to 29 are left unassigned; the folder entries continue from 31.
        /// </summary>
        ROOT = 30,
        FOLDERID_Desktop = 31,
        FOLDERID_Documents = 32,
        FOLDERID_Pictures = 33,
        FOLDERID_Musics = 34,
        FOLDERID_Videos = 35,
        FOLDERID_Downloads = 36,

        /// <summary>
        /// This group occupies its own range, 2001 to 2016, well apart from the drive and folder
        /// values.
        /// </summary>
        CSIDL_DESKTOP = 2001,
        CSIDL_PERSONAL = 2002,
        CSIDL_FAVORITES = 2003,
        CSIDL_MYMUSIC = 2004,
        CSIDL_MYVIDEO = 2005,
        CSIDL_DESKTOPDIRECTORY = 2006,
        CSIDL_COMMON_DESKTOPDIRECTORY = 2007,
        CSIDL_APPDATA = 2008,
        CSIDL_LOCAL_APPDATA = 2009,
        CSIDL_COMMON_FAVORITES = 2010,
        CSIDL_COMMON_APPDATA = 2011,
        CSIDL_MYPICTURES = 2012,
        CSIDL_COMMON_DOCUMENTS = 2013,
        CSIDL_COMMON_MUSIC = 2014,
        CSIDL_COMMON_PICTURES = 2015,
        CSIDL_COMMON_VIDEO = 2016,

        NONE = 9999
    }

}
