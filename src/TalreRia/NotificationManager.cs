using System;
using System.Collections.Generic;
using UI.Notifications;

namespace TalreRia
{
	/// <summary>
	/// Schedules the game's notifications. In-game ones are timers kept here and fired from Update once
	/// due, each key at most once at a time. Local ones belong to the device's scheduler; this platform
	/// has none, so they go nowhere.
	/// </summary>
	public class NotificationManager : SingletonMonoBehaviour<NotificationManager, CreateOnRequest>
	{
		/// <summary>
		/// Called with the key and text the in-game notification was scheduled with.
		/// </summary>
		public delegate void InGameNotificationCB(string key, string message);

		private class InGameNotification
		{
			public string key;
			public string message;
			public DateTime fireTime;
			public InGameNotificationCB callback;
		}

		private readonly List<InGameNotification> inGameNotifications = new List<InGameNotification>();

		/// <summary>
		/// On a phone this asks the player to allow notifications. There is no device service to ask
		/// here, so it does nothing.
		/// </summary>
		public void RegisterForNotifications()
		{
		}

		public void ScheduleInGameNotification(string key, string message, TimeSpan timeFromNow, InGameNotificationCB callback)
		{
			ScheduleInGameNotification(key, message, DateTime.Now.Add(timeFromNow), callback);
		}

		/// <summary>
		/// A notification already pending under the same key is replaced. With no callback, the message
		/// is shown as a toast when due.
		/// </summary>
		public void ScheduleInGameNotification(string key, string message, DateTime fireTime, InGameNotificationCB callback)
		{
			CancelInGameNotification(key);

			InGameNotification notification = new InGameNotification();
			notification.key = key;
			notification.message = message;
			notification.fireTime = fireTime;
			notification.callback = callback;
			inGameNotifications.Add(notification);
		}

		/// <summary>
		/// Does nothing when no notification is pending under the key.
		/// </summary>
		public void CancelInGameNotification(string key)
		{
			inGameNotifications.RemoveAll(n => n.key == key);
		}

		public static void ScheduleLocalNotification(string id, int trackingId, string title, string message, TimeSpan timeFromNow, bool restrictTime, Dictionary<string, object> customData)
		{
		}

		public static void RemoveScheduledLocalNotification(string id)
		{
		}

		private void Update()
		{
			List<InGameNotification> due = null;
			DateTime now = DateTime.Now;
			for (int i = 0; i < inGameNotifications.Count; )
			{
				if (inGameNotifications[i].fireTime <= now)
				{
					if (due == null)
					{
						due = new List<InGameNotification>();
					}
					due.Add(inGameNotifications[i]);
					inGameNotifications.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}

			if (due == null)
			{
				return;
			}

			// They leave the list before any fires, so a callback may schedule its own key again.
			for (int i = 0; i < due.Count; i++)
			{
				InGameNotification notification = due[i];
				if (notification.callback != null)
				{
					notification.callback(notification.key, notification.message);
				}
				else
				{
					Core.Utility.GameEvents.GameEventManager.Raise<NotificationGameEvent>(new NotificationGameEvent(notification.message));
				}
			}
		}
	}
}
