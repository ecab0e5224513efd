namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>Possible visibility of an event.</summary>
    public enum EventVisibility
    {
        /// <summary>An invisible event that won't show to players. You won't see it in the UI.</summary>
        Hidden = 1,
        /// <summary>An event that players can see on your game UI.</summary>
        Revealed = 2
    }
}
