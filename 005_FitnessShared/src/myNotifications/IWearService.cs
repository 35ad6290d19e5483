using System.Threading.Tasks;

namespace myNotifications
{
    /// <summary>
    /// The Wear OS watch connection.
    /// </summary>
    public interface IWearService
    {
        Task<bool> Connect();
        Task<bool> Send(string data);
        bool Cancel();
    }
}
