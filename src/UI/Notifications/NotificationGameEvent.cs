using Core.Utility.GameEvents;
using ServerData;

namespace UI.Notifications
{
	/// <summary>
	/// Raising this event queues a toast on any enabled NotificationController.
	/// </summary>
	public class NotificationGameEvent : GameEvent
	{
		/// <summary>A message to display in the notification toast</summary>
        public NotificationData Notification;

		/// <summary>Notification for a simple text message</summary>
		public NotificationGameEvent(string text)
		{
			// No image and no click callback; selecting the toast does nothing.
			Notification = new NotificationData(text, null, null);
		}

		/// <summary>Notification for a simple text message</summary>
		public NotificationGameEvent(string text, NotificationClickedHandler notificationClicked)
		{
			Notification = new NotificationData(text, null, notificationClicked);
		}

		public NotificationGameEvent(string text, ImageRef image, NotificationClickedHandler notificationClicked)
		{
			Notification = new NotificationData(text, image, notificationClicked);
		}
	}
}
