/*
 * Holds what one toast needs: its text, an optional image and an optional click handler.
 */
using ServerData;

namespace UI.Notifications
{
	public struct NotificationData
	{
		public string Text;
		public ImageRef Image;
		public NotificationClickedHandler NotificationClicked;
		
		public NotificationData(string text, ImageRef image, NotificationClickedHandler notificationClicked)
		{
			Image = image;
			Text = text;
			NotificationClicked = notificationClicked;
		}
	}
}
