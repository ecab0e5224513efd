namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>A listener to be notified of discovery events.</summary>
    public interface IDiscoveryListener
    {
        /// <summary>Called when an endpoint is discovered.</summary>
        /// <param name="discoveredEndpoint">Information about the discovered endpoint.</param>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>Called when an endpoint is no longer advertising itself.</summary>
        /// <param name="lostEndpointId">The ID of the endpoint that was lost.</param>
        void OnEndpointLost(string lostEndpointId);
    }
}
