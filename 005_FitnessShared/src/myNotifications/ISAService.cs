namespace myNotifications
{
    /// <summary>
    /// The Samsung watch connection.
    /// </summary>
    public interface ISAService
    {
        bool Send(string data);
        bool Cancel();
    }
}
