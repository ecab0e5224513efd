/*
 * Serializable bundle-and-asset name pair. Load hands both names to the manager's LoadAssetAsync,
 * which remaps the bundle variant.
 */
using UnityEngine;
using static JsonSerializable;

[System.Serializable]
public class AssetBundleReference : ISerializable
{
    public string asset;
    public string bundle;

    static string error;

    public AssetBundleReference()
    {
    }

    public AssetBundleLoadAssetOperation Load()
    {
        return AssetBundleManager.instance.LoadAssetAsync( bundle, asset );
    }
    
    public void Serialize( IStreamSerializer s )
    {
        s.Serialize( "bundle", ref bundle );
        s.Serialize( "asset", ref asset );
    }
}
