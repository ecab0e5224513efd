using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreRia.Analytics
{
	/// <summary>
	/// Sends IAnalyticsEvents to the platform's analytics intake, the batch route TalreRia.CustomEvent
	/// reports to. Initialize names the platform server and realm that immediate sends go to.
	/// </summary>
	public class AnalyticsTracker
	{
		private const string acceptHeader = "application/json";

		private static AnalyticsTracker sInstance;
		public static AnalyticsTracker Instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = new AnalyticsTracker();
				}
				return sInstance;
			}
		}

		private string server;
		private long cid;
		private string pid;
		private string shard;

		public void Initialize(string server, long cid, string pid, string shard)
		{
			this.server = server;
			this.cid = cid;
			this.pid = pid;
			this.shard = shard;
		}

		/// <summary>
		/// The event's payload, stamped with the shard and the time in Unix milliseconds. Sent at once
		/// as a batch of its own, or else added to the shared batch that CustomEvent.Send fills.
		/// </summary>
		public void TrackEvent(long gamerTag, IAnalyticsEvent analyticsEvent, bool sendImmediately)
		{
			Dictionary<string, object> payload = analyticsEvent.Payload();
			if (shard != null)
			{
				payload["shard"] = shard;
			}

			if (!sendImmediately)
			{
				SingletonMonoBehaviour<CustomEventBatchManager, CreateOnRequest>.instance.AddCustomEventToBatch(gamerTag, payload);
				return;
			}

			payload["time"] = (long)DateTime.UtcNow.Subtract(TimeUtil.epoch).TotalMilliseconds;
			string encoded = MiniJSON.Json.Serialize(new List<object> { payload });

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = acceptHeader;
			string endpoint = string.Format("{0}report/custom_batch/{1}/{2}/{3}", server, cid, pid, gamerTag);

			// The reply is not read; nothing is resent when the request fails.
			new WWW(endpoint, System.Text.Encoding.UTF8.GetBytes(encoded), headers);
		}
	}
}
