namespace TalreRia
{
	/// <summary>
	/// One entry of PubnubSubscriptionManager's operation queue: what to do on which channels (a
	/// comma-separated list), an optional presence channel list handled with it, and a callback run
	/// when the queue reaches the entry.
	/// </summary>
	public class PubNubOp {
		public enum PNO {
			OpNone,
			OpSubscribe,
			OpSubscribeWithHistory,
			OpUnsubscribe,
			OpPrivateHistory,
			OpRefreshChat
		}

		public PNO operation;
		public string channel;
		public string presenceChannel;
		public PubnubSubscriptionManager.OnPubNubOperationDelegate onProcessCallback;

		public PubNubOp( PNO operation, string channel, string presenceChannel = null, PubnubSubscriptionManager.OnPubNubOperationDelegate onProcessCallback = null ) {
			this.operation = operation;
			this.channel = channel;
			this.presenceChannel = presenceChannel;
			this.onProcessCallback = onProcessCallback;
		}
	}
}
