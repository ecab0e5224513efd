/*
 * Collects notifications from NotificationGameEvents or direct calls into a first-in, first-out
 * queue. A single coroutine releases them one at a time, TimeBetweenNotifications seconds apart.
 * Each is spawned from a pool, filled, parented under NotificationRoot and handed to the slide-in
 * queue view, which recycles it when done. Disabling stops the coroutine and unsubscribes but
 * keeps queued items, and enabling resumes them.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utility.GameEvents;
using UnityEngine;

namespace UI.Notifications
{
	public class NotificationController : MonoBehaviour
	{
		public UISlideInQueueView QueueView;
		public Notification StandardTextNotificationPrefab;
		public RectTransform NotificationRoot;

		/// <summary>
		/// This is non-null only while the processing coroutine runs. It stops a second coroutine
		/// from starting.
		/// </summary>
		Coroutine ProcessQueueCoroutine;

		//time between starting a new notification
		public float TimeBetweenNotifications = 1;

		Queue<NotificationData> QueuedNotifications = new Queue<NotificationData>();

		void OnEnable()
		{
			GameEventManager.AddListener<NotificationGameEvent>(OnNotificationGameEvent);
			// Resumes items left in the queue when the component was disabled.
			if (QueuedNotifications.Count > 0 && ProcessQueueCoroutine == null)
			{
				ProcessQueueCoroutine = StartCoroutine(ProcessNotificationQueue());
			}
		}

		void OnDisable()
		{
			GameEventManager.RemoveListener<NotificationGameEvent>(OnNotificationGameEvent);
			if (ProcessQueueCoroutine != null)
			{
				StopCoroutine(ProcessQueueCoroutine);
				// Cleared so that re-enabling, or the next queued item, can start a fresh
				// coroutine.
				ProcessQueueCoroutine = null;
			}
		}

		void OnNotificationGameEvent(NotificationGameEvent notificationEvent)
		{
			QueueNotification(notificationEvent.Notification);
		}

		public void QueueNotification(NotificationData notificationData)
		{
			QueuedNotifications.Enqueue(notificationData);

			if (ProcessQueueCoroutine == null)
			{
				ProcessQueueCoroutine = StartCoroutine(ProcessNotificationQueue());
			}
		}

		IEnumerator ProcessNotificationQueue()
		{
			while (QueuedNotifications.Count > 0)
			{
				ShowNotification(InstantiateNotification(QueuedNotifications.Dequeue()));

				// The wait also follows the last item. A notification queued during this wait is
				// picked up by the same loop, because Count is checked again afterwards.
				yield return Yielders.Seconds(TimeBetweenNotifications);
			}

			// Reset only once the queue is empty, so the next QueueNotification starts a new run.
			ProcessQueueCoroutine = null;
		}

		void ShowNotification(Notification notification)
        {
            var notifTransform = notification.GetComponent<RectTransform>();
            QueueView.AddToQueue(notifTransform, HideNotification);
        }

        void HideNotification(RectTransform notification)
        {
			DisablePool.instance.Recycle(notification.gameObject);
        }

        Notification InstantiateNotification(NotificationData notificationData)
		{
            var go = DisablePool.instance.Spawn(StandardTextNotificationPrefab.gameObject);
            var notification = go.GetComponent<Notification>();
            
			notification.SetData(notificationData);
            notification.transform.SetParent(NotificationRoot, false);

			return notification;
		}
	}
}
