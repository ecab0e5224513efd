/*
 * Server base and bundle version used in the server download URL.
 */
using UnityEngine;

public sealed class AssetConfig
{
    public string assetServer;
    public string assetBundleVersion;

    public AssetConfig()
    {
    }
}
