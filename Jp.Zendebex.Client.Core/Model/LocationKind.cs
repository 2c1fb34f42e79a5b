/*
 * Fixes seven location kinds and ties each to the data needed to place it: a KnownFolderKind for
 * the plain folder, one for the public folder, and a path inside the repository. The constructor
 * is private, so these instances are the only values. They are built when the type is first used
 * and refer to KnownFolderKind's own instances.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Custom is a folder the user picks; the others are known folders, uploaded to their own
    /// RepositoryPath under the repository.
    /// </summary>
    [JsonConverter(typeof(KindJsonConverter<LocationKind>))]
    public class LocationKind : Kind<LocationKind>
    {
        private KnownFolderKind _folder;
        private KnownFolderKind _commonFolder;
        private string _repositoryPath;

        private LocationKind(string name, KnownFolderKind folder, KnownFolderKind commonFolder, string repositoryPath)
            : base(name)
        {
            _folder = folder;
            _commonFolder = commonFolder;
            _repositoryPath = repositoryPath;
        }

        public KnownFolderKind Folder
        {
            get { return _folder; }
        }

        public KnownFolderKind CommonFolder
        {
            get { return _commonFolder; }
        }

        public string RepositoryPath
        {
            get { return _repositoryPath; }
        }

        /// <summary>
        /// Custom passes null for all three, so Folder, CommonFolder and RepositoryPath return null
        /// for it, and callers must check before using them.
        /// </summary>
        public static readonly LocationKind Custom = new LocationKind("custom", null, null, null);
        /// <summary>
        /// Repository paths are slash-separated with no leading slash; for example, Desktop gives
        /// home/desktop.
        /// </summary>
        public static readonly LocationKind Desktop = new LocationKind("desktop", KnownFolderKind.Desktop, KnownFolderKind.PublicDesktop, "home/desktop");
        public static readonly LocationKind Document = new LocationKind("document", KnownFolderKind.Documents, KnownFolderKind.PublicDocuments, "home/document");
        public static readonly LocationKind Picture = new LocationKind("picture", KnownFolderKind.Pictures, KnownFolderKind.PublicPictures, "home/picture");
        public static readonly LocationKind Music = new LocationKind("music", KnownFolderKind.Music, KnownFolderKind.PublicMusic, "home/music");
        public static readonly LocationKind Video = new LocationKind("video", KnownFolderKind.Videos, KnownFolderKind.PublicVideos, "home/video");
        public static readonly LocationKind Download = new LocationKind("download", KnownFolderKind.Downloads, KnownFolderKind.PublicDownloads, "home/download");
    }
}
