/*
 * Sync record that carries a JSON payload with its log key, id, user, language code and an
 * optional shared flag.
 */
using System;

namespace ixvaTec.Models.Sync
{
    /// <summary>
    /// UpdatedAt and Deleted have setters only, so values assigned to them can't be read back
    /// through this type.
    /// </summary>
    public abstract class EntityData
    {
        private DateTimeOffset? updatedAt;
        private bool deleted;

        public DateTimeOffset? UpdatedAt { set { updatedAt = value; } }
        public bool Deleted { set { deleted = value; } }
    }

    public class SyncObj : EntityData, ISync
    {
        public string LogKey { get; set; }
        public int id { get; set; }

        public string JsonData { get; set; }

        public string UserName { get; set; }
        public string LangCode { get; set; }
        public bool? IsShared { get; set; }
    }
}
