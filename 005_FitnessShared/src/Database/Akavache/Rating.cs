/*
 * Plain data classes: Error keeps the stack trace and properties of a reported exception, and
 * RatingModal keeps the state of the app-rating prompt.
 */
using System;

namespace Fitness.Shared.Database.Akavache {
    public class Error : BaseDevice {
        /// <summary>
        /// key is left out of JSON serialization.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string key { get; set; }
        public int Id { get; set; }
        public string Stacktrace { get; set; }
        public String Properties { get; set; }
        public bool IsHandled { get; set; }
    }

    public class RatingModal {
        public DateTime? FirstSession { get; set; }
        public DateTime? LastPrompt { get; set; }
        public bool HasUserRated { get; set; }
        public bool ReturnedFeedback { get; set; }
        public bool Nothanks { get; set; }
        public bool RemindMeLater { get; set; }
        public int session_count { get; set; }

        /// <summary>
        /// Serialized under the JSON name "playtime", not the property name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "playtime")]
        public int usage_duration { get; set; }

        public double? Rating { get; set; }
        public DateTime? FeedbackTime { get; set; }
    }    
}
