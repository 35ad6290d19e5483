using System;
using System.Collections;
using System.Collections.Generic;

namespace myNotifications
{
    /// <summary>
    /// Simple plugin for scheduling notifications/reminders
    /// </summary>
    public class Notification 
    {
        /// <summary>
        /// Notification's identifier, should be unique
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// Main notification's text
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Additional notification's text (if not set, only title will be displayed)
        /// </summary>
        public string SetInfo { get; set; }
        /// <summary>
        /// Body text shown under the title.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Defaults to "icon.png" when not set.
        /// </summary>
        public string ImageBig { get; set; } = "icon.png";

        /// <summary>
        /// Notification's sound name (if not set, default sound will be played)
        /// </summary>
        public string Sound { get; set; }

        /// <summary>
        /// Get extra info send along this notification
        /// </summary>
        public IDictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Timer state; the seconds are null when the notification has no timer.
        /// </summary>
        public bool IsPause { get; set; }
        public int? TotalSecs { get; set; }
        public int? CurrentSecs { get; set; }
        public bool IsUpdate { get; set; }

        /// <summary>
        /// Set new metadata
        /// </summary>
        /// <param name="key">insert key</param>
        /// <param name="value">Value to insert</param>
        /// <returns>Notification</returns>
        public Notification SetMetadata(string key, string value)
        {
            // Dictionary.Add throws on a duplicate key, so each key can be set only once.
            Metadata.Add(key, value);
            return this;
        }
        /// <summary>
        /// Notification will vibrate the device
        /// </summary>
        public bool Vibrate { get; set; } = false;

        /// <summary>
        /// Notification will show after this time on such dates 
        /// example: Date = DateTime.Now.AddSeconds(10);
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Notification will show after this time 
        /// example: When = TimeSpan.FromMilliseconds(10000);
        /// </summary>
        public TimeSpan? When { get; set; }



        /// <summary>
        /// Has notification a scheduled time?
        /// </summary>
        public bool IsScheduled => Date.HasValue || When.HasValue;


        /// <summary>
        /// Date takes priority over When; with neither set this returns the current local time, so
        /// reading it twice can give different values.
        /// </summary>
        public DateTime SendTime
        {
            get
            {
                if (Date.HasValue)
                    return Date.Value;

                var time = DateTime.Now;

                if (When.HasValue)
                    time = time.Add(When.Value);

                return time;
            }
        }


    }
}
