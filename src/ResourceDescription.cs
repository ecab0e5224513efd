/*
 * Static description of one resource type, with symbol, display text, icon, weight and
 * premium-currency rate, exposed as an ICommerceItem that builds a CommerceCost for a given
 * amount.
 */
using static JsonSerializable;
using ServerData.Commerce;

[System.Serializable]
public class ResourceDescription : ISerializable, ISerializeIdentifiable, ICommerceItem
{
	public int id;
	public string symbol;
    public string name;
    public string description;
    public ImageRef icon;
	public int perAmmoConversion;
    public int weight;

	public enum Type
	{
		Salvage = 0,
		Fuel = 1,
		Food = 2,
		Lumber = 3,
		Ammo = 4,
		Time = 5,

		Mission_Stamina = 8,

		Power = 998,
		Invalid = 999
	}

	/// <summary>
	/// Stays Invalid until Serialize fills it.
	/// </summary>
	public Type type = Type.Invalid;

	public long SerializationID
	{
		get { return id; }
	}

	public string Symbol
	{
		get { return symbol; }
	}

	public string Name
	{
		get { return name; }
	}

	public string Description
	{
		get { return description; }
	}

	public ImageRef Icon
	{
		get { return icon; }
	}

	public int AmountPerPremiumCurrency
	{
		get { return perAmmoConversion; }
	}

	public int Weight
	{
		get { return weight; }
	}

	public bool Tangible
	{
		// Time is the only intangible type.
		get { return type != Type.Time; }
	}

	public bool IsPremiumCurrency
	{
		// Ammo is the premium currency, matching the per_ammo_conversion key behind
		// AmountPerPremiumCurrency.
		get { return type == Type.Ammo; }
	}

	public void Serialize(IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("symbol", ref symbol);
		// The enum is read from the same "symbol" key as the string above, not from a separate
		// type key.
		s.SerializeEnum<Type>("symbol", ref type);
		s.Serialize("name", ref name);
		s.Serialize("description", ref description);
		s.Serialize<ImageRef>("icon", ref icon);
		s.Serialize("per_ammo_conversion", ref perAmmoConversion);
        s.Serialize("weight", ref weight);
	}

	public ICommerceCost MakeCost(int amount)
	{
		return new CommerceCost(this, amount);
	}
}
