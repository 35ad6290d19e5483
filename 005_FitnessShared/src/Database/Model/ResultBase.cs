/*
 * Base classes for stored entities. BaseDynamic carries owner, language, a deleted flag,
 * timestamps and a string Key that falls back to name, plus local-time views of the timestamps
 * that report conversion errors instead of throwing. BaseStatic is a lighter base for lookup types
 * with only name, id and timestamps.
 */
using Fitness.Shared.Components;
using Newtonsoft.Json;
using Akavache.Sqlite3.Internal;
using System;

namespace Fitness.Shared.Database.Model
{
    public class BaseDynamic : NotifyPropertyChangedBase, ITable
    {
        public string Owner { get; set; }
        public string LangCode { get; set; }
        [MaxLength(255)]
        public string name { get; set; } = "";
        public int id { get; set; }
        public bool deleted { get; set; }
        [JsonIgnore]
        public string datecreated { get; set; }
        private string key;
        public string Key
        {
            get
            {

                // The first read with no key assigned copies name into key and keeps it, so a
                // later change to name leaves Key unchanged unless Key is set again.
                if (key == null)
                {
                    key = name;
                }
                return key;
            }
            set
            {
                key = value;
            }
        }
        public DateTime? DateModified { get; set; }
        public DateTime DateCreated { get; set; }
        [JsonIgnore]
        public DateTimeOffset? DateModifiedLocal
        {
            get
            {
                try
                {
                    // On a failed conversion the exception is reported and the previously computed
                    // value, or null, is returned.
                    if (DateModified.HasValue)
                        dateModifiedLocal = new DateTimeOffset(DateModified.Value.ToLocalTime());
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex, nameof(DateModified), DateModified);
                }

                return dateModifiedLocal;
            }
        }

        [JsonIgnore]
        public DateTimeOffset DateCreatedLocal
        {
            get
            {
                try
                {
                    // An unset (default) DateCreated is skipped, yielding the default
                    // DateTimeOffset or the last converted value.
                    if (DateCreated != null && DateCreated != default(DateTime))
                        dateCreatedLocal = new DateTimeOffset(DateCreated.ToLocalTime());
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex, nameof(DateCreated), DateCreated);
                }

                return dateCreatedLocal;
            }
        }

        public bool IsInRemote { get; set; }
        DateTimeOffset? dateModifiedLocal;
        DateTimeOffset dateCreatedLocal;

    }

    public class BaseStatic : ITableStatic
    {
        [MaxLength(255)]
        public string name { get; set; } = "";
        public int id { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        /// <summary>
        /// Unlike BaseDynamic, where datecreated is only kept out of JSON, here it is left out of
        /// the table mapping.
        /// </summary>
        [Ignore]
        public string datecreated { get; set; }
    }

}
