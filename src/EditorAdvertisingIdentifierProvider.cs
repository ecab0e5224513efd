/*
 * Completes synchronously with a constant identifier under the provider name Editor, for platforms
 * other than Android and iPhone.
 */
using System;

public class EditorAdvertisingIdentifierProvider : IAdvertisingIdentifierProvider
{
	private const string ProviderName = "Editor";
	private const string FakeIdentifier = "EDITOR_AD_ID";

	public void GetIdentifier(Action<AdvertisingIdentifier> onComplete)
	{
		onComplete(new AdvertisingIdentifier(ProviderName, FakeIdentifier));
	}
}
