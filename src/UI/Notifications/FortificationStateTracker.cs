/*
 * Turns changes in the character's fortifications into notification toasts. On Awake it records
 * the current value and subscribes to Changed. If the fortifications are damaged and not in repair
 * cooldown, it also dispatches a repair-available toast after five seconds. Each change raises a
 * general or critical warning on a drop, schedules an in-game notification for when the repair
 * cooldown ends, then records the new value. Clicking any of its toasts opens the fortifications
 * panel unless that panel is already entered.
 */
using System;
using System.Collections;
using System.Security;
using UnityEngine;
using L = LanguageManager;
using System.Collections.Generic;
using UI.Utility.Popups.Concrete;

namespace UI.Notifications
{
	public class FortificationStateTracker : MonoBehaviour
	{
		static readonly L.Key _fortificationsWarningGeneral = "FortificationsReducedWarningTxt";
		static readonly L.Key _fortificationsWarningCritical = "FortificationsReducedCriticalWarningTxt";
		static readonly L.Key _fortificationsRepairAvailable = "FortificationsRepairAvailableTxt";

		/// <summary>
		/// A drop that lands at or below this value uses the critical text, so falling to 300 is
		/// critical and falling to 301 is general.
		/// </summary>
		const int _fortificationCriticalThreshold = 300;
		const string _fortNotificationKey = "fortification_refresh_available";

		int _currentFortificationValue;

		TalreRia.NotificationManager notificationManager;
		Character _chr;

		RV _rv;

		private void Awake()
		{
			notificationManager = TalreRia.NotificationManager.instance;
			_chr = Character.Instance;
			// This is the baseline for detecting drops, so it is read before subscribing to
			// Changed.
			_currentFortificationValue = _chr.fortifications.current;

			if (!_chr.fortifications.InRepairCooldown && _chr.fortifications.IsDamaged)
			{
				StartCoroutine(DelayedRepairNotificationDispatch());
			}

			_chr.fortifications.Changed += OnFortificationsChanged;
		}

		IEnumerator DelayedRepairNotificationDispatch()
		{
			yield return Yielders.Seconds(5);
			// The conditions are checked again at dispatch. If the fortifications were repaired or
			// went into cooldown during the five seconds, no toast appears.
			OnFortificationsRepairAvailable(string.Empty, string.Empty);
		}

		void OnFortificationsChanged()
		{
			if (_chr.fortifications.current < _currentFortificationValue)
			{
				var notificationEvent = _chr.fortifications.current <= _fortificationCriticalThreshold
					? CreateFortificationNotification(_fortificationsWarningCritical.Resolved)
					: CreateFortificationNotification(_fortificationsWarningGeneral.Resolved);
				Core.Utility.GameEvents.GameEventManager.Raise<NotificationGameEvent>(notificationEvent);
			}

			// The scheduled callback checks damage and cooldown again when it fires, so a repair
			// made before then shows nothing.
			if (_chr.fortifications.InRepairCooldown && _chr.fortifications.nextRepairAt.IsIncomplete)
			{
				var date = DateTime.Now.AddSeconds(_chr.fortifications.nextRepairAt.SecondsFromNow);
				notificationManager.ScheduleInGameNotification(_fortNotificationKey, String.Empty, date,
					OnFortificationsRepairAvailable);
			}

			// The baseline is updated after the comparison, so a rise in the value only moves the
			// baseline and raises no toast.
			_currentFortificationValue = _chr.fortifications.current;
		}

		static void OnFortificationToastClicked(INotification notification)
		{
			var panel = UIMgr.Instance.FindPanel<FortificationsPanel>();

			if (panel.Entered)
			{
				return;
			}

			FortificationsPanel.View(Character.Instance.fortifications);
		}

		/// <summary>
		/// This takes the two strings so it can be passed as the scheduled notification's callback.
		/// Both strings are ignored.
		/// </summary>
		static void OnFortificationsRepairAvailable(string notificationKey = "", string message = "")
		{
			var chr = Character.Instance;
			if (chr.fortifications.IsDamaged && !chr.fortifications.InRepairCooldown)
			{
				Core.Utility.GameEvents.GameEventManager.Raise<NotificationGameEvent>(
					CreateFortificationNotification(_fortificationsRepairAvailable.Resolved));
			}
		}

		static NotificationGameEvent CreateFortificationNotification(string message)
		{
			return new NotificationGameEvent(message, OnFortificationToastClicked);
		}
	}
}
