namespace UI.Notifications
{
    /// <summary>
    /// Event handler signal  to trigger when a notification has been clicked to remove it from the queue.
    /// </summary>
    /// <param name="notification"></param>
    public delegate void NotificationClickedHandler(INotification notification);

    /// <summary>
    /// Clicking a notification raises NotificationClickedHandler, which removes it from the queue.
    /// </summary>
    public interface INotification
    {
        string Text { get; set; }
    }
}
