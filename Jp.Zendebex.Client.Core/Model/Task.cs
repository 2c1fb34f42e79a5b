/*
 * Holds one task as JSON: the repository and locations it covers, its direction and continuity
 * kinds, and an optional interval. The constructor starts Locations as an empty list, but a JSON
 * null for locations, or setting the property to null, leaves it null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Interval is in minutes; IntervalMinutes is the same value under the name the transfer
    /// manager reads.
    /// </summary>
    public class Task : Model
    {
        private string _taskId;
        private DirectionKind _direction;
        private ContinuityKind _continuity;
        private string _repositoryId;
        /// <summary>
        /// Nullable, so an absent or null interval stays null instead of reading as 0.
        /// </summary>
        private long? _interval;
        private IList<Location> _locations;

        public Task()
        {
            _locations = new List<Location>();
        }

        [JsonProperty("task_id")]
        public string TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        [JsonProperty("direction")]
        public DirectionKind Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        [JsonProperty("continuity")]
        public ContinuityKind Continuity
        {
            get { return _continuity; }
            set { _continuity = value; }
        }

        [JsonProperty("repository_id")]
        public string RepositoryId
        {
            get { return _repositoryId; }
            set { _repositoryId = value; }
        }

        [JsonProperty("interval")]
        public long? Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        [JsonProperty("locations")]
        public IList<Location> Locations
        {
            get { return _locations; }
            set { _locations = value; }
        }

        /// <summary>
        /// [JsonIgnore] keeps this alias out of the JSON, so the value is written once, under
        /// interval; both properties share one field.
        /// </summary>
        [JsonIgnore]
        public long? IntervalMinutes
        {
            get { return _interval; }
            set { _interval = value; }
        }
    }
}
