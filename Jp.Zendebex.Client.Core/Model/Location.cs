/*
 * Holds one location of a task as JSON, under the snake_case keys of its JsonProperty attributes,
 * with Kind carried as a name through LocationKind's converter. It has no logic and checks
 * nothing, so any string may be null, and Kind stays null when the JSON leaves it out.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    public class Location : Model
    {
        private LocationKind _kind;
        private string _label;
        private string _repositoryPath;
        private string _localPath;
        private string _localCommonPath;

        [JsonProperty("kind")]
        public LocationKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        [JsonProperty("label")]
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        [JsonProperty("repository_path")]
        public string RepositoryPath
        {
            get { return _repositoryPath; }
            set { _repositoryPath = value; }
        }

        [JsonProperty("local_path")]
        public string LocalPath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }

        [JsonProperty("local_common_path")]
        public string LocalCommonPath
        {
            get { return _localCommonPath; }
            set { _localCommonPath = value; }
        }
    }
}
