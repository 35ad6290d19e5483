namespace myNotifications
{
    /// <summary>
    /// The service that keeps a running workout in a notification while the app is in the
    /// background.
    /// </summary>
    public interface IForegroundService
    {
        bool Start(Notification notification);
        bool Update(Notification notification);
        bool Cancel();
    }
}
