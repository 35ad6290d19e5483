/*
 * Event arguments carrying a notification's title and message as settable strings.
 */
using System;
namespace Fitness.Shared.Notifications
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
