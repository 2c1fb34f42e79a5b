/*
 * Defines twelve folder kinds in six pairs, a plain name and a public_ name for each folder, and
 * gives each kind a folder GUID; LocationKind takes them as its Folder and CommonFolder. The
 * constructor is private, so these static instances are the only values, and each GUID string is
 * parsed once, when the type is first used.
 */
using System;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// The names are the SpecialFolders keys the transfer agent reads; FolderId is the FOLDERID
    /// passed to SHGetKnownFolderPath.
    /// </summary>
    [JsonConverter(typeof(KindJsonConverter<KnownFolderKind>))]
    public class KnownFolderKind : Kind<KnownFolderKind>
    {
        private Guid _folderId;

        /// <summary>
        /// new Guid parses the hyphenated form in either letter case. A malformed string throws
        /// FormatException, which, coming from a static initializer, surfaces as
        /// TypeInitializationException on first use of the type.
        /// </summary>
        private KnownFolderKind(string name, string folderId)
            : base(name)
        {
            _folderId = new Guid(folderId);
        }

        public Guid FolderId
        {
            get { return _folderId; }
        }

        public static readonly KnownFolderKind Desktop = new KnownFolderKind("Desktop", "B4BFCC3A-DB2C-424C-B029-7FE99A87C641");
        public static readonly KnownFolderKind PublicDesktop = new KnownFolderKind("public_Desktop", "C4AA340D-F20F-4863-AFEF-F87EF2E6BA25");
        public static readonly KnownFolderKind Documents = new KnownFolderKind("Documents", "FDD39AD0-238F-46AF-ADB4-6C85480369C7");
        public static readonly KnownFolderKind PublicDocuments = new KnownFolderKind("public_Documents", "ED4824AF-DCE4-45A8-81E2-FC7965083634");
        public static readonly KnownFolderKind Pictures = new KnownFolderKind("Pictures", "33E28130-4E1E-4676-835A-98395C3BC3BB");
        public static readonly KnownFolderKind PublicPictures = new KnownFolderKind("public_Pictures", "B6EBFB86-6907-413C-9AF7-4FC2ABF07CC5");
        public static readonly KnownFolderKind Music = new KnownFolderKind("Music", "4BD8D571-6D19-48D3-BE97-422220080E43");
        public static readonly KnownFolderKind PublicMusic = new KnownFolderKind("public_Music", "3214FAB5-9757-4298-BB61-92A9DEAA44FF");
        public static readonly KnownFolderKind Videos = new KnownFolderKind("Videos", "18989B1D-99B5-455B-841C-AB7C74E4DDFC");
        public static readonly KnownFolderKind PublicVideos = new KnownFolderKind("public_Videos", "2400183A-6185-49FB-A2D8-4A392A602BA3");
        public static readonly KnownFolderKind Downloads = new KnownFolderKind("Downloads", "374DE290-123F-4565-9164-39C4925E467B");
        /// <summary>
        /// Its lowercase hex digits parse to the same Guid as uppercase ones.
        /// </summary>
        public static readonly KnownFolderKind PublicDownloads = new KnownFolderKind("public_Downloads", "3D644C9B-1FB8-4f30-9B45-F670235F79C0");
    }
}
