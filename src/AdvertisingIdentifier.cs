/// <summary>
/// Holds a provider name and an advertising identifier value, both set only through the
/// constructor.
/// </summary>
public class AdvertisingIdentifier
{
	public string Provider { get; private set; }
	public string Value { get; private set; }

	public AdvertisingIdentifier(string provider, string value)
	{
		Provider = provider;
		Value = value;
	}
}
