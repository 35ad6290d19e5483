using System.Collections.Generic;
using System.Threading.Tasks;

namespace myNotifications
{
    /// <summary>
    /// Local notifications: shown now, or at the notification's SendTime when it is scheduled.
    /// </summary>
    public interface INotifications
    {
        Task Send(Notification notification);
        void Cancel(int id, bool removeAll = false);
        void CancelAll(List<int> ids);
    }
}
