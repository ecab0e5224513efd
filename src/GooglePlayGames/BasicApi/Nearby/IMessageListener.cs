namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>A listener to be notified of message events.</summary>
    public interface IMessageListener
    {
        /// <summary>Called when the current client receives a message.</summary>
        /// <param name="remoteEndpointId">The endpoint that sent the message.</param>
        /// <param name="data">The raw data of the message.</param>
        /// <param name="isReliableMessage">Whether the message was sent reliably.</param>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        /// <summary>Called when a remote endpoint disconnects from the local connection.</summary>
        /// <param name="remoteEndpointId">The endpoiont that disconnected.</param>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
