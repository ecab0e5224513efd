// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest: a downloaded bundle as a blank placeholder.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds no assets: loads give empty arrays or null. Only a manifest bundle (JSON with a "bundles" object,
    /// see AssetBundleManifest) yields its one asset, "AssetBundleManifest".
    /// </summary>
    public class AssetBundle : Object
    {
        const string ManifestAssetName = "AssetBundleManifest";

        AssetBundleManifest manifest;

        internal AssetBundle(string bundleName, byte[] bytes)
        {
            name = bundleName;
            manifest = AssetBundleManifest.FromJson(bytes);
        }

        public bool Contains(string name)
        {
            return manifest != null && name == ManifestAssetName;
        }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            bool found = Contains(name) && (type == null || type.IsInstanceOfType(manifest));
            return new AssetBundleRequest(found ? manifest : null);
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            return new AssetBundleRequest(null);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            manifest = null;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        /// <summary>Done at once, holding the one asset found, or none.</summary>
        internal AssetBundleRequest(Object found)
        {
            asset = found;
            allAssets = found != null ? new Object[] { found } : new Object[0];
            SetDone();
        }

        public Object asset { get; private set; }

        public Object[] allAssets { get; private set; }
    }
}
