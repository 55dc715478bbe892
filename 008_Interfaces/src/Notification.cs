/*
 * A notification carries an id, a text and a link. The system raises NotificationChanged, returns
 * the current notification, and is told by id when one is closed.
 */
using System;

namespace Interfaces
{
    public interface INotification
    {
        string Id { get; }
        string LinkText { get; }
        string LinkUrl { get; }
        string Text { get; }
    }

    public interface INotificationSystem
    {
        event EventHandler<NotificationChangedEventArgs> NotificationChanged;
        INotification GetNotification();
        void NotificationClosed(String id);
    }
}
