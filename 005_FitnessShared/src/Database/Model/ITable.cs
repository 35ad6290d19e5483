using System;

namespace Fitness.Shared.Database.Model
{
    /// <summary>
    /// A user-owned record that is stored under its Key and synced with the cloud.
    /// </summary>
    public interface ITable
    {
        string Key { get; set; }
        string Owner { get; set; }
        string LangCode { get; set; }
        string name { get; set; }
        int id { get; set; }
        DateTime? DateModified { get; set; }
        DateTime DateCreated { get; set; }
        bool IsInRemote { get; set; }
    }
}
