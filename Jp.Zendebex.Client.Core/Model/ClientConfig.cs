/*
 * Plain JSON model of everything ConfigManager stores: backend and mode, owner id, account, chosen
 * repository and tasks. Each property is mapped to a snake_case key by JsonProperty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// The settings kept in config.json under the base path. Backend is the API base URL, such as
    /// "http://127.0.0.1:18080/api/"; Mode is sent to it with every call.
    /// </summary>
    public class ClientConfig : Model
    {
        private string _backend;
        private string _mode;
        private string _ownerId;
        private Account _account;
        private string _repositoryId;
        private string _repositoryName;
        private bool _repositoryDegraded;
        private IList<Task> _tasks;

        /// <summary>
        /// Defaults for a missing file and for keys absent from the JSON: mode "release" and an
        /// empty task list. Everything else starts null or false.
        /// </summary>
        public ClientConfig()
        {
            _mode = "release";
            _tasks = new List<Task>();
        }

        [JsonProperty("backend")]
        public string Backend
        {
            get { return _backend; }
            set { _backend = value; }
        }

        [JsonProperty("mode")]
        public string Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Null until ConfigManager.OwnerId first reads it and saves a new GUID.
        /// </summary>
        [JsonProperty("owner_id")]
        public string OwnerId
        {
            get { return _ownerId; }
            set { _ownerId = value; }
        }

        [JsonProperty("account")]
        public Account Account
        {
            get { return _account; }
            set { _account = value; }
        }

        [JsonProperty("repository_id")]
        public string RepositoryId
        {
            get { return _repositoryId; }
            set { _repositoryId = value; }
        }

        [JsonProperty("repository_name")]
        public string RepositoryName
        {
            get { return _repositoryName; }
            set { _repositoryName = value; }
        }

        /// <summary>
        /// Reads as false when the key is absent from the file.
        /// </summary>
        [JsonProperty("repository_degraded")]
        public bool RepositoryDegraded
        {
            get { return _repositoryDegraded; }
            set { _repositoryDegraded = value; }
        }

        /// <summary>
        /// An explicit "tasks": null in the file sets this to null, overriding the constructor's
        /// empty list.
        /// </summary>
        [JsonProperty("tasks")]
        public IList<Task> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; }
        }
    }
}
