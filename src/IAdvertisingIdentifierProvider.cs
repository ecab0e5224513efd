using System;

#if UNITY_IOS
public interface IAdvertisingIdentifierProvider
{
	void GetIdentifier(Action<AdvertisingIdentifier> onComplete);
}
#endif
