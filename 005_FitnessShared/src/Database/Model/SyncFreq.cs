/*
 * Id and name pair. SyncInfo refers to one through SyncFreqId.
 */
namespace Fitness.Shared.Database.Model
{
    public class SyncFreq
    {
        public int id { get; set; }
        public string name { get; set; }
    }

}
