namespace GooglePlayGames.BasicApi
{
    /// <summary>Source to use when loading data.</summary>

    public enum DataSource
    {
        /// <summary>
        /// Open data, first trying the cache then checking on the network.
        /// If the network data is stale (see #ReadNetworkOnly above), it will be updated in the cache.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Open data, checking only on the network.
        /// The returned data will be up to date, and will be placed in the cache.
        /// </summary>
        ReadNetworkOnly
    }
}
