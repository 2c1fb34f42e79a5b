/*
 * Holds one transfer log entry as JSON under snake_case keys, with its kind carried by name
 * through TransferLogKind's converter.
 */
using System;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    public class TransferLog : Model
    {
        private TransferLogKind _kind;
        /// <summary>
        /// DateTime is a value type, so an absent created_at or updated_at leaves
        /// DateTime.MinValue, while a JSON null makes Newtonsoft throw rather than store null.
        /// </summary>
        private DateTime _createdAt;
        private DateTime _updatedAt;
        private string _detail;
        private string _localPath;
        private string _repositoryUrl;
        /// <summary>
        /// An int, so an absent key reads as 0, the same as an explicit code of 0.
        /// </summary>
        private int _repositoryErrorCode;

        [JsonProperty("kind")]
        public TransferLogKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        [JsonProperty("created_at")]
        public DateTime CreatedAt
        {
            get { return _createdAt; }
            set { _createdAt = value; }
        }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt
        {
            get { return _updatedAt; }
            set { _updatedAt = value; }
        }

        [JsonProperty("detail")]
        public string Detail
        {
            get { return _detail; }
            set { _detail = value; }
        }

        [JsonProperty("local_path")]
        public string LocalPath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }

        [JsonProperty("repository_url")]
        public string RepositoryUrl
        {
            get { return _repositoryUrl; }
            set { _repositoryUrl = value; }
        }

        [JsonProperty("repository_error_code")]
        public int RepositoryErrorCode
        {
            get { return _repositoryErrorCode; }
            set { _repositoryErrorCode = value; }
        }
    }
}
