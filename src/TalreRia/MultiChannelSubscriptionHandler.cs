using System;
using PubNubMessaging.Core;

namespace TalreRia
{
	/// <summary>
	/// Stands between the SDK and PubnubSubscriptionManager for one subscribe or unsubscribe over a
	/// comma-separated channel list: each channel's answer is passed on to the manager's callbacks and
	/// counted, and CheckOperationCount reports when every channel has answered. Errors are passed on
	/// but not counted; the manager's error callbacks decide whether the queue moves on.
	/// </summary>
	public class MultiChannelSubscriptionHandler {
		private int expectedCount;
		private int answeredCount;
		private Action<object> onConnect;
		private Action<object> onDisconnect;
		private Action<PubnubClientError> onError;

		public void Setup( string channel, Action<object> onConnect, Action<object> onDisconnect, Action<PubnubClientError> onError ) {
			expectedCount = channel.Split( ',' ).Length;
			answeredCount = 0;
			this.onConnect = onConnect;
			this.onDisconnect = onDisconnect;
			this.onError = onError;
		}

		public void OnConnectMessage( object result ) {
			answeredCount++;
			onConnect( result );
		}

		public void OnDisconnectMessage( object result ) {
			answeredCount++;
			onDisconnect( result );
		}

		public void OnError( PubnubClientError pubnubError ) {
			onError( pubnubError );
		}

		/// <summary>
		/// True once every channel of the operation set up last has answered; false with none set up.
		/// </summary>
		public bool CheckOperationCount() {
			return expectedCount > 0 && answeredCount >= expectedCount;
		}

		/// <summary>
		/// Clears the count; the callbacks stay, so an answer arriving late still reaches the manager.
		/// </summary>
		public void Reset() {
			expectedCount = 0;
			answeredCount = 0;
		}
	}
}
