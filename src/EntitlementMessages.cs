/// <summary>
/// Requests related to the player's entitlements.
/// </summary>
public static class EntitlementMessages
{
    /// <summary>
    /// Fetches the player's entitlements. The reply carries them in its "account" object, which
    /// NetMsg merges into Account.Instance.entitlements; a failure is logged by NetMsg.
    /// </summary>
    public static void RefreshEntitlements()
    {
        NetMsg.Get("entitlement").Send();
    }
}
