using System;

namespace ixvaTec.Models.Sync
{
    // A row as the sync API exchanges it: the item's key, its JSON and the server's bookkeeping.
    public interface ISync
    {
        string LogKey { get; set; }
        string JsonData { get; set; }
        string UserName { get; set; }
        string LangCode { get; set; }
        bool? IsShared { get; set; }
        DateTimeOffset? UpdatedAt { set; }
        bool Deleted { set; }
    }
}
