/*
 * Singleton that chooses an advertising-identifier provider by runtime platform, fetches through
 * it and keeps the last result, so Identifier can be read synchronously afterwards.
 */
using System;
using UnityEngine;

public class AdvertisingIdentifierService : SingletonMonoBehaviour<AdvertisingIdentifierService, CreateOnRequest>
{
	private readonly IAdvertisingIdentifierProvider _provider;
	private AdvertisingIdentifier _identifier;

	public AdvertisingIdentifierService()
	{
		// Android and iPhone get native providers; every other platform, the editor included, gets
		// the constant editor identifier.
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				_provider = new GoogleAdvertisingIdentifierProvider();
				break;
			case RuntimePlatform.IPhonePlayer:
				_provider = new AppleAdvertisingIdentifierProvider();
				break;
			default:
				_provider = new EditorAdvertisingIdentifierProvider();
				break;
		}
	}

	public void GetIdentifier(Action<AdvertisingIdentifier> onComplete)
	{
		// The result is cached before the caller's callback runs, so Identifier already holds it
		// inside onComplete.
		_provider.GetIdentifier(i =>
		{
			_identifier = i;
			onComplete(i);
		});
	}

	public string Identifier
	{
		get
		{
			// A missing result and a null value both read as an empty string.
			if (_identifier != null && _identifier.Value != null)
				return _identifier.Value;

			return string.Empty;
		}
	}
}
