using System;
using System.Collections.Generic;
using UI.Notifications;

namespace TalreRia
{
	/// <summary>
	/// Schedules the game's notifications. In-game ones are timers kept here and fired from Update once
	/// due, each key at most once at a time. Local ones belong to the device's scheduler; this platform
	/// has none, so they are kept in ScheduledLocalNotifications.
	/// </summary>
	public class NotificationManager : SingletonMonoBehaviour<NotificationManager, CreateOnRequest>
	{
		/// <summary>
		/// Called with the key and text the in-game notification was scheduled with.
		/// </summary>
		public delegate void InGameNotificationCB(string key, string message);

		/// <summary>
		/// A local notification as handed to the device: shown at fireTime with its title and message.
		/// </summary>
		public class LocalNotification
		{
			public string id;
			public int trackingId;
			public string title;
			public string message;
			public DateTime fireTime;
			public bool restrictTime;
			public Dictionary<string, object> customData;
		}

		private class InGameNotification
		{
			public string key;
			public string message;
			public DateTime fireTime;
			public InGameNotificationCB callback;
		}

		private static readonly List<LocalNotification> sLocalNotifications = new List<LocalNotification>();

		private readonly List<InGameNotification> inGameNotifications = new List<InGameNotification>();

		/// <summary>
		/// The local notifications scheduled and not yet removed, oldest first.
		/// </summary>
		public static IList<LocalNotification> ScheduledLocalNotifications
		{
			get { return sLocalNotifications; }
		}

		public bool IsRegistered { get; private set; }

		/// <summary>
		/// On a phone this asks the player to allow notifications. There is no device service to ask
		/// here, so it only records that registration was asked for.
		/// </summary>
		public void RegisterForNotifications()
		{
			IsRegistered = true;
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
			LocalNotification notification = new LocalNotification();
			notification.id = id;
			notification.trackingId = trackingId;
			notification.title = title;
			notification.message = message;
			notification.fireTime = DateTime.Now.Add(timeFromNow);
			notification.restrictTime = restrictTime;
			notification.customData = customData;
			sLocalNotifications.Add(notification);
		}

		/// <summary>
		/// Removes every local notification scheduled under the id.
		/// </summary>
		public static void RemoveScheduledLocalNotification(string id)
		{
			sLocalNotifications.RemoveAll(n => n.id == id);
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
