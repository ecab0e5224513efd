/// <summary>
/// Resource production building with no behaviour beyond ResourceProduction.
/// </summary>
public class FoodProduction : ResourceProduction {
}
