/*
 * Holds the platform configuration read through JsonSerializable, along with its notification
 * definitions. PlatformConfig.Serialize fills realm, commerce and shard, and turns the
 * notification_defs list into a dictionary keyed by each definition's symbol. The static
 * NotificationDef.TryNotify looks a definition up by that key in
 * ConfigFromServer.Instance.platform. When the definition is enabled, it schedules a local or
 * in-game notification through NotificationManager, using the caller's delay or the definition's
 * days, hours, minutes and seconds.
 */
namespace TalreRia
{
	using System;
	using System.Collections.Generic;
	using MiniJSON;
	using static JsonSerializable;

	public sealed class PlatformConfig : ISerializable
	{
		public Realm realm;
		public CommerceConfig commerce;
		public Dictionary<string, NotificationDef> notificationDefs;
		public string shard;


		public PlatformConfig()
		{
		}
			

		public void Serialize(IStreamSerializer s)
		{
			s.Serialize<Realm>("realm", ref realm);
			s.Serialize<CommerceConfig>("commerce", ref commerce);
			s.Serialize("shard", ref shard);

			List<NotificationDef> defs = new List<NotificationDef>();
				
			// The dictionary is rebuilt on every Serialize call, so entries from an earlier pass
			// do not remain; Dictionary.Add throws if two definitions share a symbol or a symbol
			// is null.
			notificationDefs = new Dictionary<string, NotificationDef>();
			s.SerializeList<List<NotificationDef>>("notification_defs", ref defs);
			for (int i = 0; i < defs.Count; i++ )
			{
				notificationDefs.Add(defs[i].symbol, defs[i]);
			}

		}
	}

	public sealed class Realm : ISerializable
	{
		public long cid;
		public string pid;
		
		public Realm()
		{
		}

		public void Serialize(IStreamSerializer s)
		{
			s.Serialize("cid", ref cid);
			s.Serialize("pid", ref pid);
		}
	}
	
	public sealed class NotificationDef : ISerializable
	{
		public string symbol;
		public string noteId;
		public string type;
		public int trackingId;

		public string title;
		public string message;

		public bool enabled;
		public bool restrictTime;

		public int days;
		public int hours;
		public int minutes;
		public int seconds;

		public NotificationDef()
		{
		}

		public void Serialize(IStreamSerializer s)
		{
			s.Serialize("symbol", ref symbol);
			s.Serialize("note_id", ref noteId);
			s.Serialize("type", ref type);
			s.Serialize("tracking_id", ref trackingId);
			
			s.Serialize("title", ref title);
			s.Serialize("message", ref message);

			s.Serialize("enabled", ref enabled);
			s.Serialize("restrict_time", ref restrictTime);

			s.Serialize("days", ref days);
			s.Serialize("hours", ref hours);
			s.Serialize("minutes", ref minutes);
			s.Serialize("seconds", ref seconds);
		}

		/// <summary>
		/// Only positive fields are added, so zero or negative parts are ignored: days 1, hours 2,
		/// minutes -5 and seconds 30 give 1.02:00:30.
		/// </summary>
		public TimeSpan timeSpan()
		{
			TimeSpan ts = new TimeSpan(0);
			if(days > 0) {
				ts = ts.Add(new TimeSpan(days, 0, 0, 0));
			}
			if(hours > 0) {
				ts = ts.Add(new TimeSpan(hours, 0, 0));
			}
			if(minutes > 0) {
				ts = ts.Add(new TimeSpan(0, minutes, 0));
			}
			if(seconds > 0) {
				ts = ts.Add(new TimeSpan(0, 0, seconds));
			}
			
			return ts;
		}

		public void TryNotify(TimeSpan timeFromNow, Dictionary<string, object>customData = null, NotificationManager.InGameNotificationCB callback = null)
		{
			if(enabled == false) {
				return;
			}

			// A zero delay means use the configured span, so a caller cannot request an immediate
			// notification with zero here; it is replaced by timeSpan().
			if (timeFromNow == default(TimeSpan)) {
				timeFromNow = timeSpan();
			}

			// A type other than local or ingame, including null, schedules nothing.
			switch(type)
			{
			case "local":
				NotificationManager.ScheduleLocalNotification(noteId, trackingId, title, message, timeFromNow, restrictTime, customData);
				break;
			case "ingame":
				// The in-game path gets only the id, message, delay and callback; trackingId,
				// title, restrictTime and customData are not passed.
				NotificationManager.instance.ScheduleInGameNotification(noteId, message, timeFromNow, callback);
				break;
			}
		}

		/// <summary>
		/// Requests the send of a push/ingame notification by key, if enabled. 
		/// </summary>
		/// <param name="timeFromNow">Optional. TimeFromNow parameter sets the earliest point in time to deliver notification. If Default value will read from config.</param>
		/// <param name="customData">Optional. CustomData is a key-value dictionary to be sent with notification.</param>
		/// <param name="callback">Optional. Only valid for in-game notifications, defining an InGameNotificationCB.</param>
		public static void TryNotify(string key, TimeSpan timeFromNow = default(TimeSpan), Dictionary<string, object>customData = null, NotificationManager.InGameNotificationCB callback = null)
		{
			NotificationDef def = null;
			// An unknown key returns silently without scheduling anything.
			if(ConfigFromServer.Instance.platform.notificationDefs.TryGetValue(key, out def) == false) {
				return;
			}
			def.TryNotify(timeFromNow, customData, callback);
		}
	}
}
