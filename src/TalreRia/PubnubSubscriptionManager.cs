/*
 * Wraps a PubNub client for one game session. It fetches subscriber details from a notification
 * service, builds the client, and subscribes every channel that has registered message handlers,
 * adding presence and history where a handler asks for history. Subscribe, unsubscribe, history
 * and chat-refresh work goes through one queue of PubNubOp entries that RunNextOperation starts
 * one at a time; the next entry is started from a completion callback, from Update polling the
 * multi-channel helper, or at once for steps that finish synchronously. Connect and disconnect
 * callbacks keep activeChannels in step with what the server confirmed, and incoming messages are
 * routed to handlers by channel name. Reset and UnsubscribeAll tear the session down, and
 * CheckForRecovery rebuilds it after a failed provider call or certain critical subscribe errors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using PubNubMessaging.Core;
using SmallerJSON;

//====================================================================================================================
// PubnubSubscriptionManager - is a wrapper for PubNubMessaging which handles subscriptions, presence, status, etc.
//====================================================================================================================
namespace TalreRia
{
	/// <summary>
	/// The queue, the handler map and activeChannels are shared by every public method here, and
	/// several callbacks read both subscriberDetails and pubnub, so they assume SubscribeToProvider
	/// has already received its response and DoSubscribeToPubnub has created the client.
	/// </summary>
	public class PubnubSubscriptionManager : SingletonMonoBehaviour<PubnubSubscriptionManager, CreateOnRequest>
	{
		//-------------------------------------------------------------------------------------------------------------------------

		public delegate void PresenceDelegate( MonoBehaviour owner, string channel, PresenceInfo pInfo );
		public delegate void PresenceDisconnectDelegate( MonoBehaviour owner, string channel, string statusMessage );
		public delegate void DisconnectDelegate( MonoBehaviour owner, string channel, string statusMessage );
		public delegate void ChannelStatusDelegate( MonoBehaviour owner, string channel, ChannelStatus status );
		public delegate void FriendStatusDelegate( MonoBehaviour owner, long dbid, bool online, bool playing );
		public delegate void OnlineFriendsDelegate( MonoBehaviour owner, List<long> dbidList );
		public delegate void ErrorDelegate( MonoBehaviour owner, string error );
		public delegate void HistoryReceivedDelegate( string channel, ChannelHistory history );
		public delegate void HistoryComplete( string channel );
		public delegate void SubscriptionReady( MonoBehaviour owner );
		/// <summary>
		/// Used as the optional callback of the channel subscribe and unsubscribe helpers; it
		/// travels in a queued OpNone entry and is invoked when RunNextOperation reaches that
		/// entry.
		/// </summary>
		public delegate void OnPubNubOperationDelegate();

		//-------------------------------------------------------------------------------------------------------------------------

		//--- CONST --
		private const int SubscribeTimeout = 310;
		/// <summary>
		/// These timeout and retry values are copied onto the client only in DoSubscribeToPubnub,
		/// so a change here affects only clients created afterwards, including the one built by
		/// recovery.
		/// </summary>
		private const int NonSubscribeTimeout = 45;
		private const int MaxRetries = 5;
		private const int RetryInterval = 30; // seconds
		/// <summary>
		/// Suffix the server appends to presence channel names; OnPresenceConnectMessage strips it
		/// so a PresenceChannel is stored under the same name as its plain channel.
		/// </summary>
		private const string presenceSuffix = "-pnpres";
		/// <summary>
		/// Used both as the Heartbeat send interval and as the freshness window in IsPlayerOnline,
		/// so the two stay consistent when it changes.
		/// </summary>
		public const int HeartbeatInterval = 30; // seconds

		//--- CACHED ---
		private readonly Queue<PubNubOp> pendingOps = new Queue<PubNubOp>();
		/// <summary>
		/// Keys are full channel names (the custom prefix plus suffix when added through the
		/// custom-channel methods). DoSubscribeToPubnub subscribes every key, and OnMessageReceived
		/// looks handlers up by the exact channel name the server reports.
		/// </summary>
		private readonly Dictionary<string, List<IMessageHandler<PubnubMessage>>> channelHandlerDict = new Dictionary<string, List<IMessageHandler<PubnubMessage>>>();
		/// <summary>
		/// Entries are added only by the connect callbacks and removed only by the disconnect
		/// callbacks, so this holds confirmed subscriptions, not queued ones. The runtime type,
		/// Channel or PresenceChannel, is what tells the two kinds apart.
		/// </summary>
		private readonly HashSet<Channel> activeChannels = new HashSet<Channel>(); // PresenceChannels and regular Channels - must not have any repeated channel names between them

		//--- MEMBERS ---
		private bool needRecovery;
		/// <summary>
		/// Set by Reset and not cleared in this class; while it is true, the disconnect callbacks
		/// end pending requests and drop the client as soon as the last active channel is gone.
		/// </summary>
		private bool destroyingObject;
		/// <summary>
		/// Raised only around the FilterExpression assignment so that presence and subscribe error
		/// callbacks running during that assignment return early.
		/// </summary>
		private bool ignoreErrors;
		private Heartbeat heartbeat;
		private PubNubMessaging.Core.Pubnub pubnub;
		private SubscriberDetails subscriberDetails;
		/// <summary>
		/// Kept so CheckForRecovery can call SubscribeToProvider again with the same setup step.
		/// </summary>
		private Action<SubscriberDetails> prePubnubSubscribeAction;
		/// <summary>
		/// Tracks one multi-channel subscribe or unsubscribe at a time; RunNextOperation calls
		/// Setup before each such call, and Update polls it to know when to start the next queued
		/// entry.
		/// </summary>
		private MultiChannelSubscriptionHandler mMultiChannelSubscriptionHelper = new MultiChannelSubscriptionHandler();

		//--- LISTENERS ---
		private List<PresenceDelegate> presenceListeners = new List<PresenceDelegate>();
		/// <summary>
		/// Each listener list mirrors the multicast delegate of the same kind below; the list
		/// exists so the matching RemoveAll method can subtract every registered listener one by
		/// one. Adding the same listener twice puts it in both places twice.
		/// </summary>
		private List<PresenceDisconnectDelegate> presenceDisconnectListeners = new List<PresenceDisconnectDelegate>();
		private List<DisconnectDelegate> disconnectListeners = new List<DisconnectDelegate>();
		private List<ChannelStatusDelegate> channelStatusListeners = new List<ChannelStatusDelegate>();
		private List<FriendStatusDelegate> friendStatusListeners = new List<FriendStatusDelegate>();
		private List<OnlineFriendsDelegate> onlineFriendsListeners = new List<OnlineFriendsDelegate>();
		private List<ErrorDelegate> errorListeners = new List<ErrorDelegate>();
		private List<HistoryReceivedDelegate> historyReceivedListeners = new List<HistoryReceivedDelegate>();
		private List<HistoryComplete> historyCompleteListeners = new List<HistoryComplete>();
		private List<SubscriptionReady> subscriptionReadyListeners = new List<SubscriptionReady>();

		//--- DELEGATES ---
		private PresenceDelegate presenceDelegate;
		/// <summary>
		/// Each of these delegates is null when no listener of that kind is registered, which is
		/// why every invocation site checks for null first.
		/// </summary>
		private PresenceDisconnectDelegate presenceDisconnectDelegate;
		private DisconnectDelegate disconnectDelegate;
		private ChannelStatusDelegate channelStatusDelegate;
		private FriendStatusDelegate friendStatusDelegate;
		private OnlineFriendsDelegate onlineFriendsDelegate;
		private ErrorDelegate errorDelegate;
		private HistoryReceivedDelegate historyReceivedDelegate;
		private HistoryComplete historyCompleteDelegate;
		private SubscriptionReady subscriptionReadyDelegate;

		/// <summary>
		/// Created in Awake, so SubscribeToProvider must not run before this component has awoken.
		/// </summary>
		private NotificationService notificationService;

		//-------------------------------------------------------------------------------------------------------------------------
		public bool PubnubIsConnected { get { return pubnub != null; } }
		/// <summary>
		/// Counts presence and regular entries together; the disconnect callbacks compare it with
		/// zero to decide when the client can be dropped during teardown.
		/// </summary>
		public long NumActiveChannels { get { return activeChannels.Count; } }

		// Filter expression is like SQL where condition for server to do filtering on client subscribed channel with received message
		//   Filter expression for:  FilterExpression = '(senderDbId != "' + Account.Instance.dbid.ToString() + '")';
		//   Notice that all values should be passed with double quotes as server expect this format. 
		//   param - [in] e.g.: (senderDbId != "12345")
		//   retun - [out] return the current filter expression
		public string FilterExpression {
			get {
				return PubnubIsConnected ? pubnub.FilterExpression : null;
			}
			set {
				if (PubnubIsConnected) {
					// Wrapping the assignment in ignoreErrors silences OnPresenceError and
					// OnSubscribeError for any callbacks the client runs while the new expression
					// is being applied.
					ignoreErrors = true;
					pubnub.FilterExpression = value;
					ignoreErrors = false;
				}
			}
		}

		public string CustomChannelPrefix {
			get {
				// Reads subscriberDetails, which is null until the provider response arrives and
				// again after CheckForRecovery clears it.
				return subscriberDetails.customChannelPrefix;
			}
		}

		/// <summary>
		/// ThreadStatic gives each thread its own builder, so the static field is created lazily in
		/// the getter rather than with an initializer, which would run on one thread only.
		/// </summary>
		[ThreadStatic]
		static StringBuilder sCustomChannelStringBuilder;
		private static StringBuilder CustomChannelStringBuilder
		{
			get { return SharedStringBuilder.CreateIfNeededOrEmpty( ref sCustomChannelStringBuilder, 64 ); }
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private static string deviceId
		{
			get
			{
				// Generates a GUID once and stores it in PlayerPrefs, so the same value is
				// returned across sessions on this device until the key is deleted.
				if (!PlayerPrefs.HasKey ("DeviceID")) {
					PlayerPrefs.SetString ("DeviceID", Guid.NewGuid ().ToString ());
				}
				return PlayerPrefs.GetString("DeviceID");
			}			
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void AddMessageHandlerForChannel( string channelName, IMessageHandler<PubnubMessage> handler ) {
			// Registering a handler does not subscribe the channel; the channel is subscribed only
			// by a queued op or by DoSubscribeToPubnub. The same handler added twice is called
			// twice per message.
			List<IMessageHandler<PubnubMessage>> handlers;
			if ( channelHandlerDict.TryGetValue( channelName, out handlers ) ) {
				handlers.Add( handler );
			} else {
				handlers = new List<IMessageHandler<PubnubMessage>> {
					handler
				};
				channelHandlerDict[channelName] = handlers;
			}
		}

		/// <summary>
		/// Drops every handler for the channel at once and does not unsubscribe it; messages still
		/// arriving on that channel reach the no-handler warning in OnMessageReceived.
		/// </summary>
		public bool RemoveMessageHandlersForChannel( string channelName ) {
			return channelHandlerDict.Remove( channelName );
		}

		
		//-------------------------------------------------------------------------------------------------------------------------
		private void removeActivePresenceChannel( string channel ) {
			// The exact type comparison leaves a plain Channel with the same name in place, since
			// a PresenceChannel is also a Channel.
			activeChannels.RemoveWhere( c => c.GetType() == typeof( PresenceChannel ) && c.channel == channel );
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		private void removeActiveChannel( string channel ) {
			// Exact type match, so the presence entry of the same name survives this removal.
			activeChannels.RemoveWhere( c => c.GetType() == typeof( Channel ) && c.channel == channel );	
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public bool HasActiveChannel( string channel ) {
			// Matches either kind of entry; a channel counts as active if its plain subscription
			// or its presence subscription was confirmed.
			foreach ( var activeChannel in activeChannels ) {
				if ( activeChannel.channel == channel ) {
					return true;
				}
			}
			return false;		
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddPresenceListener( PresenceDelegate listener ) {
			// Listener bookkeeping is the same for every event kind below: Add and Remove update
			// the list and the delegate together, and only RemoveAll empties both.
			presenceListeners.Add( listener );
			presenceDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemovePresenceListener( PresenceDelegate listener ) {
			presenceListeners.Remove( listener );
			presenceDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllPresenceListeners() {
			// Subtracts each listed listener from the delegate before clearing the list, which
			// leaves the delegate null once all have been removed.
			for ( int i = 0; i < presenceListeners.Count; i++ ) {
				presenceDelegate -= presenceListeners[ i ];
			}
			presenceListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddPresenceDisconnectListener( PresenceDisconnectDelegate listener ) {
			presenceDisconnectListeners.Add( listener );
			presenceDisconnectDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemovePresenceDisconnectListener( PresenceDisconnectDelegate listener ) {
			presenceDisconnectListeners.Remove( listener );
			presenceDisconnectDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllPresenceDisconnectListeners() {
			for ( int i = 0; i < presenceDisconnectListeners.Count; i++ ) {
				presenceDisconnectDelegate -= presenceDisconnectListeners[ i ];
			}
			presenceDisconnectListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddDisconnectListener( DisconnectDelegate listener ) {
			disconnectListeners.Add( listener );
			disconnectDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveDisconnectListener( DisconnectDelegate listener ) {
			disconnectListeners.Remove( listener );
			disconnectDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllDisconnectListeners() {
			for ( int i = 0; i < disconnectListeners.Count; i++ ) {
				disconnectDelegate -= disconnectListeners[ i ];
			}
			disconnectListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddChannelStatusListener( ChannelStatusDelegate listener ) {
			channelStatusListeners.Add( listener );
			channelStatusDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveChannelStatusListener( ChannelStatusDelegate listener ) {
			channelStatusListeners.Remove( listener );
			channelStatusDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllChannelStatusListeners() {
			for ( int i = 0; i < channelStatusListeners.Count; i++ ) {
				channelStatusDelegate -= channelStatusListeners[ i ];
			}
			channelStatusListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddFriendStatusListener( FriendStatusDelegate listener ) {
			friendStatusListeners.Add( listener );
			friendStatusDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveFriendStatusListener( FriendStatusDelegate listener ) {
			friendStatusListeners.Remove( listener );
			friendStatusDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllFriendStatusListeners() {
			for ( int i = 0; i < friendStatusListeners.Count; i++ ) {
				friendStatusDelegate -= friendStatusListeners[ i ];
			}
			friendStatusListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddOnlineFriendsListener( OnlineFriendsDelegate listener ) {
			onlineFriendsListeners.Add( listener );
			onlineFriendsDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveOnlineFriendsListener( OnlineFriendsDelegate listener ) {
			onlineFriendsListeners.Remove( listener );
			onlineFriendsDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllOnlineFriendsListeners() {
			for ( int i = 0; i < onlineFriendsListeners.Count; i++ ) {
				onlineFriendsDelegate -= onlineFriendsListeners[ i ];
			}
			onlineFriendsListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddErrorListener( ErrorDelegate listener ) {
			errorListeners.Add( listener );
			errorDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveErrorListener( ErrorDelegate listener ) {
			errorListeners.Remove( listener );
			errorDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllErrorListeners() {
			for ( int i = 0; i < errorListeners.Count; i++ ) {
				errorDelegate -= errorListeners[ i ];
			}
			errorListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddHistoryReceivedListener( HistoryReceivedDelegate listener ) {
			historyReceivedListeners.Add( listener );
			historyReceivedDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveHistoryReceivedListener( HistoryReceivedDelegate listener ) {
			historyReceivedListeners.Remove( listener );
			historyReceivedDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllHistoryReceivedListeners() {
			for ( int i = 0; i < historyReceivedListeners.Count; i++ ) {
				historyReceivedDelegate -= historyReceivedListeners[ i ];
			}
			historyReceivedListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void AddHistoryCompleteListener( HistoryComplete listener ) {
			historyCompleteListeners.Add( listener );
			historyCompleteDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveHistoryCompleteListener( HistoryComplete listener ) {
			historyCompleteListeners.Remove( listener );
			historyCompleteDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllHistoryCompleteListeners() {
			for ( int i = 0; i < historyCompleteListeners.Count; i++ ) {
				historyCompleteDelegate -= historyCompleteListeners[ i ];
			}
			historyCompleteListeners.Clear();
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void AddSubscriptionReadyListener( SubscriptionReady listener ) {
			subscriptionReadyListeners.Add( listener );
			subscriptionReadyDelegate += listener;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void RemoveSubscriptionReadyListener( SubscriptionReady listener ) {
			subscriptionReadyListeners.Remove( listener );
			subscriptionReadyDelegate -= listener;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void RemoveAllSubscriptionReadyListeners() {
			for ( int i = 0; i < subscriptionReadyListeners.Count; i++ ) {
				subscriptionReadyDelegate -= subscriptionReadyListeners[ i ];
			}
			subscriptionReadyListeners.Clear();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public override void Awake() {
			// The client is given this GameObject before base.Awake runs the singleton setup, and
			// the notification service is created here so that SubscribeToProvider has it.
			PubNubMessaging.Core.Pubnub.SetGameObject = gameObject;
			notificationService = new NotificationService();
			base.Awake();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void Reset() {
			// Sets destroyingObject before unsubscribing so that the disconnect callbacks drop the
			// client once the last channel reports back; listeners are cleared first, so none of
			// them hear those disconnects.
			destroyingObject = true;
			RemoveAllPresenceListeners();
			RemoveAllPresenceDisconnectListeners();
			RemoveAllDisconnectListeners();
			RemoveAllChannelStatusListeners();
			RemoveAllFriendStatusListeners();
			RemoveAllOnlineFriendsListeners();
			RemoveAllErrorListeners();
			RemoveAllHistoryCompleteListeners();
			RemoveAllHistoryReceivedListeners();
			RemoveAllSubscriptionReadyListeners();
			UnsubscribeAll();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void Update() {
			// Multi-channel subscribe and unsubscribe ops do not advance the queue from a
			// callback; this per-frame poll starts the next entry once the helper reports its
			// operation complete, and resets the helper first so the next Setup starts clean.
			if ( mMultiChannelSubscriptionHelper.CheckOperationCount() == true ) {
				mMultiChannelSubscriptionHelper.Reset();
				RunNextOperation();
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public override void OnApplicationQuit() {
			// Queues an unsubscribe of every confirmed channel before the base quit handling runs.
			UnsubscribeAll();			
			base.OnApplicationQuit();
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void OnDisable() {
			// Disabling the component triggers the full teardown in Reset, including removal of
			// all listeners.
			Reset();
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void StartHeartbeat( string server, long cid, string pid, long gamerTag ) {

			// The Heartbeat is created on the first call only; later calls restart that same
			// instance and ignore the new server and id arguments.
			if ( heartbeat == null ) {
				heartbeat = new Heartbeat( this, server, cid, pid, gamerTag, HeartbeatInterval );
			}
			heartbeat.Start();
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public static bool IsPlayerOnline( long heartbeat ) {
			// Compares a Unix-seconds heartbeat with the current time. With now at 1000 and an
			// interval of 30 the cutoff is 970, so 985 is online and 970 itself is not, because
			// the comparison is strict.
			System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			long currentEpochTime = (long)(System.DateTime.UtcNow - epochStart).TotalSeconds;
			long heartBeatTimeout = currentEpochTime - HeartbeatInterval;
			return heartbeat > heartBeatTimeout;
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void SubscribeToProvider( Action<SubscriberDetails> prePubnubSubscribeAction ) {
			// Stored before the request so that CheckForRecovery can repeat the same setup.
			this.prePubnubSubscribeAction = prePubnubSubscribeAction;
			
			notificationService.GetSubscriberDetails( ( response ) => {
				string jsonStr = response.rawRequest.text;				
				var dict = Json.Deserialize( jsonStr ) as IDictionary<string, object>;
				// The setup action runs after subscriberDetails is set and before
				// DoSubscribeToPubnub reads channelHandlerDict, so handlers it registers are
				// included in the first subscription batch.
				subscriberDetails = new SubscriberDetails( dict );
				prePubnubSubscribeAction( subscriberDetails );
				DoSubscribeToPubnub();
			}, ( response ) => {
				Debug.LogError( "ERROR - Subscriber Details Failure" );
				// Only flags recovery; nothing retries until some caller invokes CheckForRecovery.
				needRecovery = true;
			} );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void DoSubscribeToPubnub() {

			// Without a key no client is created, so PubnubIsConnected stays false and later
			// enqueued ops wait in the queue.
			if ( subscriberDetails.subscribeKey == null ) {
				Debug.LogError( "Missing Subscription Key" );
				return;
			}

			// One queued op per registered channel; a channel whose handlers need history takes
			// the with-history path, which also passes the name a second time so RunNextOperation
			// subscribes its presence.
			foreach( var channelName in channelHandlerDict.Keys ) {
				var handlers = channelHandlerDict[channelName];
				if ( channelRequiresHistory( handlers ) ) {
					pendingOps.Enqueue( new PubNubOp( PubNubOp.PNO.OpSubscribeWithHistory, channelName, channelName, null ) );
				} else {
					pendingOps.Enqueue( new PubNubOp( PubNubOp.PNO.OpSubscribe, channelName, null ) );
				}
			}
			// The ops are already queued, but nothing is sent until RunNextOperation below, so the
			// client settings set after this line apply to every queued subscribe.
			pubnub = new PubNubMessaging.Core.Pubnub( string.Empty, subscriberDetails.subscribeKey, string.Empty, string.Empty, true );
			pubnub.SubscribeTimeout = SubscribeTimeout;
			pubnub.NonSubscribeTimeout = NonSubscribeTimeout;
			pubnub.NetworkCheckMaxRetries = MaxRetries;
			pubnub.NetworkCheckRetryInterval = RetryInterval;
			pubnub.EnableResumeOnReconnect = true;
			pubnub.AuthenticationKey = subscriberDetails.authenticationKey;

			Debug.Log("SessionUUID: " + deviceId );		
			// Combining the account dbid with the per-device id gives each device its own session
			// uuid, which OnPresenceAction compares against to detect the same account joining
			// from elsewhere.
			pubnub.SessionUUID = Account.Instance.dbid + "." + deviceId;
			
			pubnub.PubnubLogLevel = LoggingMethod.Level.Error;

			// Now that we are fully subscribed, do a chat message refresh to get the latest from our server.
			// We may have missed some while reconnecting.
			pendingOps.Enqueue( new PubNubOp( PubNubOp.PNO.OpRefreshChat, string.Empty, null ) );
			
			// Starts the chain; each op's completion then starts the next, with the chat refresh
			// last.
			RunNextOperation();

		}

		//-------------------------------------------------------------------------------------------------------------------------
		private static bool channelRequiresHistory( IList<IMessageHandler<PubnubMessage>> handlers ) {
			// One handler asking for history is enough to subscribe the whole channel with
			// history; an empty handler list returns false.
			for ( int i = 0; i < handlers.Count; ++i ) {
				var handler = handlers[i];
				if ( handler.ChannelHistoryIsRequired() ) {
					return true;
				}
			}
			return false;
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void EnqueueOperation( PubNubOp operation, bool shouldRunNextOp = false ) {
			pendingOps.Enqueue( operation );

			// Unlike EnqueueChannelOp, this starts an entry immediately whenever asked and
			// connected, even if another entry is already in flight.
			if ( pendingOps.Count >= 1 && shouldRunNextOp && PubnubIsConnected ) {
				RunNextOperation();
			}
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		private void RunNextOperation() {

			// Takes one entry and starts it. Subscribe and unsubscribe of named channels finish
			// through the helper polled in Update, a with-history subscribe finishes through
			// OnSubscribeWithHistory, then LoadChannelHistory, then OnHistory, and private history
			// finishes in OnPrivateHistory. Chat refresh, OpNone and empty-channel entries recurse
			// straight to the next one. An empty queue ends the chain, so whoever enqueues into an
			// empty queue must start it again.
			if ( pendingOps.Count > 0 ) {

				PubNubOp next = pendingOps.Dequeue();

				// The presence part is issued first and independently of the plain channel, so an
				// entry may carry only presence channels, as UnsubscribeAll produces when no plain
				// channels are active.
				if ( !string.IsNullOrEmpty( next.presenceChannel ) ) {
					switch ( next.operation ) {
						case PubNubOp.PNO.OpSubscribe:
						case PubNubOp.PNO.OpSubscribeWithHistory: {
							pubnub.Presence( next.presenceChannel, OnPresenceAction, OnPresenceConnectMessage, OnPresenceError );
							break;
						}
						case PubNubOp.PNO.OpUnsubscribe: {
							pubnub.PresenceUnsubscribe(  next.presenceChannel, OnPresenceAction, OnPresenceConnectMessage, OnPresenceDisconnectMessage, OnPresenceError ); 
							break;
						}
					}
				}
				
				switch ( next.operation ) {
					case PubNubOp.PNO.OpSubscribe: {
						// An empty channel list has nothing to subscribe, so the entry counts as
						// finished and the next one starts right away.
						if ( string.IsNullOrEmpty( next.channel ) ) {
							RunNextOperation();
						} else {
							// The helper wraps the connect and error callbacks so it can count
							// replies for a comma-separated list such as "a,b" before Update lets
							// the queue move on.
							mMultiChannelSubscriptionHelper.Setup( next.channel, OnSubscribeMessage, OnUnsubscribeMessage, OnSubscribeError );
							pubnub.Subscribe( next.channel, OnMessageReceived, mMultiChannelSubscriptionHelper.OnConnectMessage, mMultiChannelSubscriptionHelper.OnError );
						}
						
						break;
					}
					case PubNubOp.PNO.OpSubscribeWithHistory: {
						if ( string.IsNullOrEmpty( next.channel ) ) {
							RunNextOperation();
						} else {
							Debug.Log( "==> Subscribing To: " + next.channel );
							// A with-history subscribe bypasses the helper; the queue moves on
							// only after the history request issued from OnSubscribeWithHistory
							// completes, or on a non-critical subscribe error.
							pubnub.Subscribe( next.channel, OnMessageReceived, OnSubscribeWithHistory, OnSubscribeError );
						}
						
						break;
					}
					case PubNubOp.PNO.OpRefreshChat: {
						// The refresh is not awaited, so the next entry starts immediately.
						NotificationChatMessages.RefreshChatInfo();
						RunNextOperation();
						break;
					}
					case PubNubOp.PNO.OpPrivateHistory: {
						// OnPrivateHistory and OnHistoryError both start the next entry, so the
						// queue does not stall on this request.
						LoadPrivateChannelHistory( next.channel );
						break;
					}
					case PubNubOp.PNO.OpUnsubscribe: {
						if ( string.IsNullOrEmpty( next.channel ) ) {
							RunNextOperation();
						} else {
							mMultiChannelSubscriptionHelper.Setup( next.channel, OnSubscribeMessage, OnUnsubscribeMessage, OnUnsubscribeError );
							pubnub.Unsubscribe( next.channel, OnMessageReceived, mMultiChannelSubscriptionHelper.OnConnectMessage, mMultiChannelSubscriptionHelper.OnDisconnectMessage, mMultiChannelSubscriptionHelper.OnError );
						}
						break;
					}
				}
				
				// The callback fires when the entry is dispatched, not when the server replies;
				// EnqueueChannelOp therefore puts callbacks in a separate OpNone entry behind the
				// channel op.
				if ( next.onProcessCallback != null ) {
					next.onProcessCallback();
				}
				// OpNone carries only a callback, so the queue continues at once after it.
				if ( next.operation == PubNubOp.PNO.OpNone ) {
					RunNextOperation();
				}
			}
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void CheckForRecovery() {
			// Discards all state, including registered handlers, before asking the provider again;
			// callers must re-register handlers, which is easiest inside the setup action passed
			// to SubscribeToProvider.
			if ( needRecovery ) {
				needRecovery = false;
				subscriberDetails = null;
				pubnub = null;
				pendingOps.Clear();
				activeChannels.Clear();
				channelHandlerDict.Clear();
				SubscribeToProvider( prePubnubSubscribeAction );
			}		
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void UnsubscribeAll() {

			// Checked before enqueueing because a non-empty queue already has an entry in flight
			// whose completion will eventually reach the new one.
			bool queueWasEmptyAtStart = pendingOps.Count == 0;
			if ( PubnubIsConnected ) {
				var activeStandardChannels = new StringBuilder();
				var activePresenceChannels = new StringBuilder();
				
				foreach( var channel in activeChannels ) {
					if ( channel.GetType() == typeof( PresenceChannel ) ) {
						if ( activePresenceChannels.Length > 0 ) {
							activePresenceChannels.Append( "," + channel.channel );
						} else {
							activePresenceChannels.Append( channel.channel );
						}
					} else {
						if ( activeStandardChannels.Length > 0 ) {
							activeStandardChannels.Append( "," + channel.channel );
						} else {
							activeStandardChannels.Append( channel.channel );
						}
					}
				}
				// Schedule an unsubscribe for all remaining channels
				if ( activeStandardChannels.Length > 0 || activePresenceChannels.Length > 0 ) {
					// One entry carries every plain channel and every presence channel. For active
					// entries Channel a, Channel b and PresenceChannel a this is "a,b" and "a", in
					// HashSet enumeration order.
					pendingOps.Enqueue( new PubNubOp( PubNubOp.PNO.OpUnsubscribe, activeStandardChannels.ToString(), activePresenceChannels.ToString(), null  ) );		
				}
				// Kickoff the unsubscribe ops
				if ( queueWasEmptyAtStart ) {
					// Starting the chain when entries were already waiting would run two entries
					// at once, so this fires only for a queue that was empty.
					RunNextOperation();
				}
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void SubscribeToCustomNotificationChannel( string channelSuffix, IMessageHandler<PubnubMessage> handler, OnPubNubOperationDelegate callback = null ) {
			// Throws if subscriberDetails is not set yet, since the prefix comes from the provider
			// response.
			var channelString = subscriberDetails.customChannelPrefix + channelSuffix;
			AddMessageHandlerForChannel( channelString, handler );
			EnqueueChannelOp( PubNubOp.PNO.OpSubscribe, channelString, callback );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void UnsubscribeToCustomNotificationChannel( string channelSuffix, OnPubNubOperationDelegate callback = null ) {
			var channelString = subscriberDetails.customChannelPrefix + channelSuffix;
			// Handlers are removed before the unsubscribe is even sent, so messages still in
			// flight on this channel find no handler.
			RemoveMessageHandlersForChannel( channelString );
			EnqueueChannelOp( PubNubOp.PNO.OpUnsubscribe, channelString, callback );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void SubscribeToCustomNotificationChannels( IEnumerable<string> customChannelSuffixes, IMessageHandler<PubnubMessage> handler, OnPubNubOperationDelegate callback = null ) {
			var channelBuilder = CustomChannelStringBuilder;
			// The builder is shared per thread, so it is emptied here before building. For prefix
			// "p." and suffixes x and y the result is "p.x,p.y", with the same handler registered
			// for each name; no suffixes gives an empty string, which RunNextOperation skips.
			channelBuilder.Length = 0; // clear the shared buffer first
			foreach ( var channelSuffix in customChannelSuffixes ) {
				if ( channelBuilder.Length > 0 ) {
					channelBuilder.Append( ',' );
				}
				var channelString = subscriberDetails.customChannelPrefix + channelSuffix;
				channelBuilder.Append( channelString );
				AddMessageHandlerForChannel( channelString, handler );
			}
			// All names go out as one comma-separated subscribe, so the helper tracks them as a
			// single queued op.
			EnqueueChannelOp( PubNubOp.PNO.OpSubscribe, channelBuilder.ToString(), callback );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void UnsubscribeToCustomNotificationChannels( IEnumerable<string> customChannelSuffixes, OnPubNubOperationDelegate callback = null ) {
			// Builds the comma-separated list into the same thread-shared builder that
			// SubscribeToCustomNotificationChannels uses, removing each channel's handlers as it
			// goes.
			var channelBuilder = CustomChannelStringBuilder;
			foreach ( var channelSuffix in customChannelSuffixes ) {
				if ( channelBuilder.Length > 0 ) {
					channelBuilder.Append( ',' );
				}
				var channelString = subscriberDetails.customChannelPrefix + channelSuffix;
				channelBuilder.Append( channelString );
				RemoveMessageHandlersForChannel( channelString );
			}
			EnqueueChannelOp( PubNubOp.PNO.OpUnsubscribe, channelBuilder.ToString(), callback );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		private void EnqueueChannelOp( PubNubOp.PNO operation, string channelString, OnPubNubOperationDelegate callback ) {
			// The callback entry is queued right behind the channel op, so it runs only after that
			// op has finished and let the queue advance. The chain is started only if nothing was
			// already waiting.
			bool queueWasEmptyAtStart = pendingOps.Count == 0;
			pendingOps.Enqueue( new PubNubOp( operation, channelString, null ) );
			if ( callback != null ) {
				pendingOps.Enqueue( new PubNubOp( PubNubOp.PNO.OpNone, string.Empty, null, callback ) );
			}
			if ( queueWasEmptyAtStart ) {
				RunNextOperation();
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void ChannelStatus( string channel ) {
			// HereNow is sent directly, not queued, so it can overlap whatever the queue is doing.
			if ( pubnub == null ) {
				Debug.LogError( "ERROR - ChannelStatus: no connection" );
				return;
			}

			pubnub.HereNow<string>( channel, true, true, OnChannelStatus, OnChannelStatusError );
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void FriendStatus( long friendDbid ) {
			if ( pubnub == null ) {
				Debug.LogError( "ERROR - FriendStatus: no connection" );
				return;
			}
			// Asks which channels the friend's dbid is in; the reply goes to OnFriendStatus.
			pubnub.WhereNow<string>( friendDbid.ToString(), OnFriendStatus, OnFriendStatusError );
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void OnFriendStatus( string result ) {			
			// The reply is expected as the channel dictionary followed by the dbid string; shorter
			// replies, or no registered listener, produce no event.
			List<object> deserializedResult = pubnub.JsonPluggableLibrary.DeserializeToListOfObject(result);
			if ( deserializedResult.Count >= 2 && friendStatusDelegate != null ) {
				
				long dbid = 0;
				try {
					dbid = Convert.ToInt64((string)deserializedResult[1]);
				} catch (Exception ex) {
					Debug.LogError( "ERROR - OnFriendStatus: " + ex.Message );
				}
				
                var onlineChannelList = (IDictionary<string, object>)deserializedResult[0];
				FriendStatus status = new FriendStatus( onlineChannelList );
				bool isOnline = false;
				bool isPlaying = false;
				// A friend is reported both online and playing only when their channel list
				// contains the game notification channel; otherwise both flags stay false.
				if ( status.channelList.Contains( subscriberDetails.gameNotificationChannel ) ) {
					isOnline = true;
					isPlaying = true;
				}
				friendStatusDelegate( this, dbid, isOnline, isPlaying );	
			}
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void OnFriendStatusError( PubnubClientError pubnubError ) {
			var sb = new StringBuilder();
			// Friend-status failures are only logged; no listener is told.
			sb.Append( string.Format( "ECode: {0}) Desc: {1}, Channel: {2}, Time: {3}", pubnubError.StatusCode, pubnubError.Description, pubnubError.Channel, pubnubError.ErrorDateTimeGMT ) );
			Debug.LogError( "ERROR - FriendStatus: " + sb );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void LoadChannelHistory( string channel )
		{
			if ( pubnub == null ) {
				Debug.LogError( "ERROR - LoadChannelHistory: no connection" );
				return;
			}
			// Requests the last 10 messages; completion or failure continues in OnHistory or
			// OnHistoryError, both of which advance the queue.
			pubnub.DetailedHistory( channel, 10, true, OnHistory, OnHistoryError );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void LoadPrivateChannelHistory( string channel )
		{
			if ( pubnub == null ) {
				Debug.LogError( "ERROR - LoadPrivateChannelHistory: no connection" );
				return;
			}
			pubnub.DetailedHistory( channel, 10, true, OnPrivateHistory, OnHistoryError );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnChannelStatus( string result ) {
			List<object> deserializedResult = pubnub.JsonPluggableLibrary.DeserializeToListOfObject(result);
			if ( deserializedResult.Count >= 2 && channelStatusDelegate != null ) {
                var dataDict = (IDictionary<string, object>)deserializedResult[0];
				ChannelStatus status = new ChannelStatus( dataDict );
				// The reply is expected as a data dictionary followed by the channel name, which
				// is what listeners receive as the channel.
				channelStatusDelegate( this, (string)deserializedResult[1], status );
			}
			// HereNow is not issued from the queue, so its reply leaves the queue alone.
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnChannelStatusError( PubnubClientError pubnubError ) {
			var sb = new StringBuilder();
			sb.Append( string.Format( "ECode: {0}) Desc: {1}, Channel: {2}, Time: {3}", pubnubError.StatusCode, pubnubError.Description, pubnubError.Channel, pubnubError.ErrorDateTimeGMT ) );
			Debug.LogError( "ERROR - ChannelStatus: " + sb );
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnPresenceAction( object result ) {
			// The event list is expected as the data dictionary at index 0 and the channel at
			// index 2; shorter lists, or no listener, are ignored.
			List<object> deserializedResult = (List<object>)result;

			if ( deserializedResult.Count >= 3 && presenceDelegate != null ) {
				string channel = (string)deserializedResult[2];
				var dataDict = (IDictionary<string, object>)deserializedResult[0];
				PresenceInfo pInfo = new PresenceInfo( dataDict );

				if ( channel == subscriberDetails.playerForRealmChannel ) {
					// On the player's realm channel, more than one occupant whose event uuid is
					// not this session means the account is active on another device; both error
					// panel actions unsubscribe everything.
					if ( pInfo.occupancy > 1 && pInfo.uuid != pubnub.SessionUUID ) {
						//Post KICK!
						ErrorPanel.DoStandardError( LanguageManager.Get( "LoggedOut" ), LanguageManager.Get( "ErrorMultiDevice" ), UnsubscribeAll, UnsubscribeAll );
					}
				}
				presenceDelegate( this, channel, pInfo );	
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnPresenceConnectMessage( object result ) {
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 3 ) {
				// Only a code of 1 with status "connected" records the channel. For
				// "realm.x-pnpres" the stored PresenceChannel name is "realm.x".
				int errorCode = int.Parse(deserializedResult[0].ToString());
				string status = (string)deserializedResult[1];
				string presenceChannel = (string)deserializedResult[2];

				if ( errorCode == 1 && status.ToLower() == "connected" ) {
					if ( presenceChannel.EndsWith( presenceSuffix ) ) {
						var i = presenceChannel.IndexOf( presenceSuffix );
						presenceChannel = presenceChannel.Substring( 0, i );
					}
					activeChannels.Add( new PresenceChannel( presenceChannel ) );
				}
			}
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void OnPresenceDisconnectMessage( object result ) {

			// After teardown has dropped the client, late disconnect replies are ignored.
			if ( !PubnubIsConnected ) {
				return;
			}

			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 3 ) {
				var status = (string)deserializedResult[1];
				var channel = (string)deserializedResult[2];
				removeActivePresenceChannel( channel );
				if ( presenceDisconnectDelegate != null ) {
					presenceDisconnectDelegate( this, channel, status );
				}
				
				// During Reset, the reply that empties activeChannels ends pending requests and
				// drops the client, which makes PubnubIsConnected false.
				if ( destroyingObject && NumActiveChannels == 0 ) {
					pubnub.EndPendingRequests();
					pubnub = null;
				}				
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnPresenceError( PubnubClientError pubnubError ) {
			// Presence errors are only logged, and not while FilterExpression is being set.
			if ( ignoreErrors ) {
				return;
			}
			var sb = new StringBuilder();
			sb.Append( string.Format( "ECode: {0}) Desc: {1}, Channel: {2}, Time: {3}", pubnubError.StatusCode, pubnubError.Description, pubnubError.Channel, pubnubError.ErrorDateTimeGMT ) );
			Debug.LogError( "ERROR - Presence: " + sb );
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void OnMessageReceived( object result ) {

			// Messages are expected as the payload string, the timetoken string and the channel
			// name.
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 3 ) {
				string message = (string)deserializedResult[0];
				// The payload is URL-unescaped before JSON parsing; anything that does not parse
				// to a dictionary is logged and dropped.
				string messageUnescaped = WWW.UnEscapeURL( message );

				var dict = Json.Deserialize( messageUnescaped ) as IDictionary<string, object>;
				if ( (object)dict == null ) {
					Debug.LogError( "OnMessageReceived: ERROR deserializing json" );
					return;
				}

				// The timetoken arrives as a string and is converted to a number for
				// PubnubMessage.
				long timetoken = Convert.ToInt64( (string)deserializedResult[1] );
				var receivedChannel = (string)deserializedResult[2];
				PubnubMessage pubnubMessage = new PubnubMessage( dict, timetoken, receivedChannel );
				List<IMessageHandler<PubnubMessage>> handlers;
				if ( channelHandlerDict.TryGetValue( receivedChannel, out handlers ) ) {
					for ( int i = 0; i < handlers.Count; ++i ) {
						var handler = handlers[i];
						// Each handler filters for itself, so one message may reach several
						// handlers on the same channel, in registration order.
						if ( handler.ShouldHandleMessage( pubnubMessage ) ) {
							handler.OnMessageReceived( this, pubnubMessage );
						}
					}
				} else {
					// Reached for channels whose handlers were removed while still subscribed, or
					// never registered.
					Debug.LogWarning( "OnMessageReceived: No registered handlers associated with the given channel: " + receivedChannel );
				}
			} else {
				Debug.LogError( "OnMessageReceived: ERROR processing result: " + result ); 
			}
		}
	
		//-------------------------------------------------------------------------------------------------------------------------
		private IEnumerator PlayerSubscriptionReady() {
			// The ready event fires one second after the player realm channel connects, and only
			// if a listener exists when the wait ends.
			yield return Yielders.Seconds( 1.0f );
			if ( subscriptionReadyDelegate != null ) {
				subscriptionReadyDelegate( this );
			}
		}
		
		//-------------------------------------------------------------------------------------------------------------------------
		public void OnSubscribeMessage( object result ) {
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 3 ) {
				int errorCode = int.Parse(deserializedResult[0].ToString()); // 0=error, 1=subscribe, 2=pending
				string status = (string)deserializedResult[1];
				string subscriptionChannel = (string)deserializedResult[2];
				
				// Only a confirmed connect records the channel; this callback does not advance the
				// queue, which is left to the helper polled in Update.
				if ( errorCode == 1 && status.ToLower() == "connected" ) {
					activeChannels.Add( new Channel( subscriptionChannel ) );
					// Reaching the player realm channel is what schedules the subscription-ready
					// event.
					if ( string.Equals( subscriptionChannel, subscriberDetails.playerForRealmChannel ) ) {
						StartCoroutine( PlayerSubscriptionReady() );
					}
				}
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnSubscribeWithHistory( object result ) {
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 3 ) {
				int errorCode = int.Parse(deserializedResult[0].ToString()); // 0=error, 1=subscribe, 2=pending
				string status = (string)deserializedResult[1];
				string subscriptionChannel = (string)deserializedResult[2];
				
				if ( errorCode == 1 && status.ToLower() == "connected" ) {
					activeChannels.Add( new Channel( subscriptionChannel ) );
					
					// Loading history here is what lets the with-history entry finish: OnHistory
					// advances the queue once the history arrives.
					LoadChannelHistory( subscriptionChannel );
					
					if ( string.Equals( subscriptionChannel, subscriberDetails.playerForRealmChannel ) ) {
						StartCoroutine( PlayerSubscriptionReady() );
					}
				}
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnUnsubscribeMessage( object result ) {
			// Same rule as the presence disconnect: ignored once the client is gone.
			if ( !PubnubIsConnected ) {
				return;
			}
				
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 3 ) {
				var status = (string)deserializedResult[1];
				var channel = (string)deserializedResult[2];
				removeActiveChannel( channel );
				if ( disconnectDelegate != null ) {
					disconnectDelegate( this, channel, status );
				}
				// The last channel to report during Reset ends pending requests and drops the
				// client.
				if ( destroyingObject && NumActiveChannels == 0 ) {
					pubnub.EndPendingRequests();
					pubnub = null;
				}				
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnSubscribeError( PubnubClientError pubnubError ) {
			if ( ignoreErrors ) {
				return;
			}
			bool handleError = false;
			var sb = new StringBuilder();
			// Only Critical errors are reported to listeners; every other severity, including
			// unknown ones, only advances the queue without logging.
			switch ( pubnubError.Severity ) {
			case PubnubErrorSeverity.Critical:
				sb.Append( "Subscribe Critical ERROR: " );
				handleError = true;
				break;
				
			case PubnubErrorSeverity.Warn:
				sb.Append( "Subscribe WARN: " );
				break;
				
			case PubnubErrorSeverity.Info:
				sb.Append( "Subscribe Info: " );
				break;
				
			default:
				break;
			}
			
			sb.Append( pubnubError.MessageSource + " : " );
			if ( (object)pubnubError.DetailedDotNetException != null ) {
				sb.Append( pubnubError.DetailedDotNetException.ToString() );
			}
			sb.Append( string.Format( "ECode: {0}) Desc: {1}, Channel: {2}, Time: {3}", pubnubError.StatusCode, pubnubError.Description, pubnubError.Channel, pubnubError.ErrorDateTimeGMT ) );
			
			if ( handleError ) {
				Debug.LogError( sb.ToString() );
				
				// Only a critical error that wraps a .NET exception ends pending requests, and of
				// those only status codes 123 or 124 flag recovery, which waits for
				// CheckForRecovery.
				if ( PubnubIsConnected && pubnubError.IsDotNetException == true ) {
					pubnub.EndPendingRequests();
					if ( pubnubError.StatusCode == 123 || pubnubError.StatusCode == 124 ) {
						needRecovery = true;
					}
				}

				if ( errorDelegate != null ) {
					errorDelegate( this, sb.ToString() );
				}
			} else {
				// A non-critical error lets the queue move on so later entries are not held up; a
				// critical one leaves the queue where it is.
				RunNextOperation();
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnUnsubscribeError( PubnubClientError pubnubError ) {
			// Builds the same message as OnSubscribeError but logs only Critical errors and tells
			// no listener.
			bool handleError = false;
			var sb = new StringBuilder();
			switch ( pubnubError.Severity ) {
			case PubnubErrorSeverity.Critical:
				sb.Append( "Unsubscribe Critical ERROR: " );
				handleError = true;
				break;
				
			case PubnubErrorSeverity.Warn:
				sb.Append( "Unsubscribe WARN: " );
				break;
				
			case PubnubErrorSeverity.Info:
				sb.Append( "Unsubscribe Info: " );
				break;
				
			default:
				break;
			}
			
			sb.Append( pubnubError.MessageSource + " : " );
			if ( (object)pubnubError.DetailedDotNetException != null ) {
				sb.Append( pubnubError.DetailedDotNetException.ToString() );
			}
			sb.Append( string.Format( "ECode: {0}) Desc: {1}, Channel: {2}, Time: {3}", pubnubError.StatusCode, pubnubError.Description, pubnubError.Channel, pubnubError.ErrorDateTimeGMT ) );
			
			if ( handleError ) {
				Debug.LogError( sb.ToString() );
				
				// A critical unsubscribe error ends the client's pending requests but keeps the
				// client, so PubnubIsConnected stays true.
				if ( PubnubIsConnected ) {
					pubnub.EndPendingRequests();
				}
			}
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnHistory( object result ) {
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 1 ) {
		        // The channel is the last element and the history items the first; a reply with
		        // only one element would make both read index 0.
		        string channel = (string)deserializedResult[ deserializedResult.Count - 1 ];

                var historyItems = (List<object>)deserializedResult[0];
				ChannelHistory history = new ChannelHistory( historyItems );
				if ( historyReceivedDelegate != null ) {
					historyReceivedDelegate( channel, history );
				}
 				// Listeners get the parsed history first and the completion second; an empty reply
 				// sends completion with a null channel.
 				if ( historyCompleteDelegate != null ) {
					historyCompleteDelegate( channel );
				}
			
			} else if ( historyCompleteDelegate != null ) {
				historyCompleteDelegate( null );
			}
			// Runs on every reply, which is what finishes a with-history subscribe entry and lets
			// the next queued entry start.
			RunNextOperation();
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnPrivateHistory( object result ) {
			List<object> deserializedResult = (List<object>)result;
			if ( deserializedResult.Count >= 1 ) {
				string channel = (string)deserializedResult[deserializedResult.Count - 1];
				// Private channel names must have exactly three dot-separated parts; anything else
				// is logged, the queue still advances, and no completion event is sent.
				var subChannels = channel.Split(new char[]{'.'});
				
				if (subChannels.Length!=3) {
					Debug.LogError( "OnPrivateHistory: ERROR parsing channel: " + channel );
					// The queue still moves on, or every later op would wait forever.
					RunNextOperation();
					return;
				}
				
				try {
					// The stored name is the part that is not the local account: for "x.100.200"
					// with own dbid 100 it is "200", and with any other own dbid it is "100". A
					// non-numeric middle part is logged and skipped.
					var dbid = Convert.ToInt64(subChannels[1]);
					if (dbid == Account.Instance.dbid) {
						channel = subChannels[2];
					}
					else {
						channel = subChannels[1];
					}
				} catch (Exception ex) {
					Debug.LogError( "OnPrivateHistory: ERROR parsing channel: " + channel + ", " + ex.Message);
					RunNextOperation();
					return;
				}
				
				var historyItems = (List<object>)deserializedResult[0];
				ChannelHistory history = new ChannelHistory( historyItems );

				// Private history goes into the chat manager rather than to the history-received
				// listeners.
				for ( int i=0; i<history.chatList.Count; ++i ) {
					var msg = history.chatList[ i ];
					ChatManager.instance.QueueOldChatMessage( channel, msg );
				}
				
				if ( historyCompleteDelegate != null ) {
					historyCompleteDelegate( channel );
				}

			} else if ( historyCompleteDelegate != null ) {
				historyCompleteDelegate( null );
			}
			// Advances the queue for the private-history entry that issued this request.
			RunNextOperation();
		}

		//-------------------------------------------------------------------------------------------------------------------------
		public void OnHistoryError( PubnubClientError pubnubError ) {
			var sb = new StringBuilder();
			sb.Append( string.Format( "ECode: {0}) Desc: {1}, Channel: {2}, Time: {3}", pubnubError.StatusCode, pubnubError.Description, pubnubError.Channel, pubnubError.ErrorDateTimeGMT ) );
			Debug.LogError( "ERROR - History: " + sb );
			// Failures report completion with a null channel and still advance the queue, so one
			// failed history load does not block later entries.
			if ( historyCompleteDelegate != null ) {
				historyCompleteDelegate( null );
			}
			RunNextOperation();
		}
	}
}
