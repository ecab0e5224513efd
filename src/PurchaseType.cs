/// <summary>
/// Purchase type.
/// </summary>
public enum PurchaseType {
    /// <summary>
    /// Consumable is zero, so an unset PurchaseType field reads as Consumable.
    /// </summary>
    Consumable, 
    NonConsumable, 
    Subscription
}
