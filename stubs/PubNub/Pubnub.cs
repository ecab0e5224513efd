// Stand-in for the PubNub SDK's Pubnub client: subscriptions polled from the local server's pub/sub route (its URL is the subscribe key).
using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using UnityEngine;

namespace PubNubMessaging.Core
{
	public class Pubnub
	{
		static GameObject sGameObject;

		readonly string mSubscribeKey;
		readonly PubnubPoller mPoller;
		readonly IJsonPluggableLibrary mJsonPluggableLibrary = new MiniJSONObjectSerializer();
		/// <summary>The message callback of each subscribed channel.</summary>
		readonly Dictionary<string, Action<object>> mSubscriptions = new Dictionary<string, Action<object>>();
		/// <summary>Callbacks due on the next frame, oldest first.</summary>
		readonly Queue<Action> mPendingCallbacks = new Queue<Action>();
		WWW mPoll;
		long mSince;
		DateTime mNextPollAt;

		/// <summary>Each client created afterwards puts a component on this object, which runs its callbacks and polls on the frame pump.</summary>
		public static GameObject SetGameObject
		{
			set { sGameObject = value; }
		}

		/// <summary>Only the subscribe key is used: it is the URL of the server's pub/sub route.</summary>
		public Pubnub(string publishKey, string subscribeKey, string secretKey, string cipherKey, bool sslOn)
		{
			mSubscribeKey = subscribeKey;
			mPoller = sGameObject.AddComponent<PubnubPoller>();
			mPoller.client = this;
		}

		// Settings of the real service's connection: kept, with nothing here to apply them to.
		public int SubscribeTimeout { get; set; }
		public int NonSubscribeTimeout { get; set; }
		public int NetworkCheckMaxRetries { get; set; }
		public int NetworkCheckRetryInterval { get; set; }
		public bool EnableResumeOnReconnect { get; set; }
		public string AuthenticationKey { get; set; }
		public string SessionUUID { get; set; }
		public LoggingMethod.Level PubnubLogLevel { get; set; }

		/// <summary>Kept; the route delivers every message of a channel, unfiltered.</summary>
		public string FilterExpression { get; set; }

		public IJsonPluggableLibrary JsonPluggableLibrary
		{
			get { return mJsonPluggableLibrary; }
		}

		/// <summary>
		/// Subscribes each of the comma-separated channels. On the next frame each one's connect
		/// callback gets [1, "Connected", channel]; each message then reaches the message callback
		/// as [URL-escaped JSON text, timetoken as a string, channel].
		/// </summary>
		public void Subscribe(string channel, Action<object> userCallback, Action<object> connectCallback, Action<PubnubClientError> errorCallback)
		{
			foreach (string name in channel.Split(','))
			{
				mSubscriptions[name] = userCallback;
				mPendingCallbacks.Enqueue(() => connectCallback(new List<object> { 1, "Connected", name }));
			}
		}

		/// <summary>Stops each of the comma-separated channels; on the next frame each one's disconnect callback gets [1, "Unsubscribed", channel].</summary>
		public void Unsubscribe(string channel, Action<object> userCallback, Action<object> connectCallback, Action<object> disconnectCallback, Action<PubnubClientError> errorCallback)
		{
			foreach (string name in channel.Split(','))
			{
				mSubscriptions.Remove(name);
				mPendingCallbacks.Enqueue(() => disconnectCallback(new List<object> { 1, "Unsubscribed", name }));
			}
		}

		/// <summary>
		/// On the next frame each comma-separated channel's connect callback gets
		/// [1, "Connected", channel + "-pnpres"]. No presence events follow: the route carries none.
		/// </summary>
		public void Presence(string channel, Action<object> userCallback, Action<object> connectCallback, Action<PubnubClientError> errorCallback)
		{
			foreach (string name in channel.Split(','))
			{
				mPendingCallbacks.Enqueue(() => connectCallback(new List<object> { 1, "Connected", name + "-pnpres" }));
			}
		}

		/// <summary>On the next frame each comma-separated channel's disconnect callback gets [1, "Unsubscribed", channel].</summary>
		public void PresenceUnsubscribe(string channel, Action<object> userCallback, Action<object> connectCallback, Action<object> disconnectCallback, Action<PubnubClientError> errorCallback)
		{
			foreach (string name in channel.Split(','))
			{
				mPendingCallbacks.Enqueue(() => disconnectCallback(new List<object> { 1, "Unsubscribed", name }));
			}
		}

		/// <summary>Answers at once, as JSON text: [{"status": 200, "uuids": [], "occupancy": 0}, channel].</summary>
		public void HereNow<T>(string channel, bool showUUIDList, bool includeUserState, Action<T> userCallback, Action<PubnubClientError> errorCallback)
		{
			var status = new Dictionary<string, object> { { "status", 200 }, { "uuids", new List<object>() }, { "occupancy", 0 } };
			userCallback((T)(object)JsonTree.Write(new List<object> { status, channel }));
		}

		/// <summary>Answers at once, as JSON text: [{"status": 200, "payload": {"channels": []}}, uuid].</summary>
		public void WhereNow<T>(string uuid, Action<T> userCallback, Action<PubnubClientError> errorCallback)
		{
			var payload = new Dictionary<string, object> { { "channels", new List<object>() } };
			var status = new Dictionary<string, object> { { "status", 200 }, { "payload", payload } };
			userCallback((T)(object)JsonTree.Write(new List<object> { status, uuid }));
		}

		/// <summary>Answers at once with no history: [[], 0, 0, channel].</summary>
		public void DetailedHistory(string channel, int count, bool includeToken, Action<object> userCallback, Action<PubnubClientError> errorCallback)
		{
			userCallback(new List<object> { new List<object>(), 0L, 0L, channel });
		}

		/// <summary>Ends this client: the poll in flight, the subscriptions and the callbacks not yet run are dropped.</summary>
		public void EndPendingRequests()
		{
			if (mPoll != null)
			{
				mPoll.Dispose();
				mPoll = null;
			}
			mSubscriptions.Clear();
			mPendingCallbacks.Clear();
			UnityEngine.Object.Destroy(mPoller);
		}

		/// <summary>
		/// Once a frame: hands a finished poll's messages on, runs the callbacks that are due, and
		/// starts the next poll while any channel is subscribed. After a failed poll the next waits a second.
		/// </summary>
		internal void Pump()
		{
			if (mPoll != null && mPoll.isDone)
			{
				WWW poll = mPoll;
				mPoll = null;
				if (poll.error == null)
				{
					Receive(poll.text);
				}
				else
				{
					mNextPollAt = DateTime.UtcNow.AddSeconds(1);
				}
			}

			// One at a time, so a callback that throws leaves the rest for the next frame.
			while (mPendingCallbacks.Count > 0)
			{
				mPendingCallbacks.Dequeue()();
			}

			if (mPoll == null && mSubscriptions.Count > 0 && DateTime.UtcNow >= mNextPollAt)
			{
				mPoll = new WWW(string.Format("{0}?channels={1}&since={2}", mSubscribeKey,
					WWW.EscapeURL(string.Join(",", mSubscriptions.Keys)), mSince));
			}
		}

		/// <summary>Reads {"next": N, "messages": [{"channel", "timetoken", "message"}]} and queues each message for its channel's callback.</summary>
		void Receive(string text)
		{
			var reply = (Dictionary<string, object>)JsonTree.Parse(text);
			mSince = Convert.ToInt64(reply["next"], CultureInfo.InvariantCulture);
			foreach (object entry in (List<object>)reply["messages"])
			{
				var message = (Dictionary<string, object>)entry;
				string channel = (string)message["channel"];
				Action<object> userCallback;
				if (mSubscriptions.TryGetValue(channel, out userCallback))
				{
					var result = new List<object> { (string)message["message"], Convert.ToString(message["timetoken"], CultureInfo.InvariantCulture), channel };
					mPendingCallbacks.Enqueue(() => userCallback(result));
				}
			}
		}
	}
}
