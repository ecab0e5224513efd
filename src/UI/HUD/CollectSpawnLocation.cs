namespace UI.HUD
{
    /// <summary>
    /// Locations from which collect effects can be spawned.
    /// </summary>
    public enum CollectSpawnLocation
    {
        /// <summary>
        /// MAILBOX holds 0 and is the value of an unset location.
        /// </summary>
        MAILBOX,
        INVENTORY,
        OBJECTIVES,
        RESOURCE_PRODUCTION
    }
}
