using UnityEngine;

/// <summary>
/// Loads one asset by name from an asset bundle: waits until the bundle and its dependencies are
/// loaded, then asks the bundle for the asset.
/// </summary>
public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
{
    protected string m_AssetBundleName;
    protected string m_AssetName;
    protected string m_DownloadingError;
    protected AssetBundleRequest m_Request = null;

    public AssetBundleLoadAssetOperationFull(string bundleName, string assetName)
    {
        m_AssetBundleName = bundleName;
        m_AssetName = assetName;
    }

    /// <summary>
    /// The loaded asset, or null until the request is done or when the bundle holds no such asset.
    /// </summary>
    public override Object GetAsset()
    {
        if (m_Request != null && m_Request.isDone)
            return m_Request.asset;
        else
            return null;
    }

    public override bool Update()
    {
        return DoUpdate(false);
    }

    /// <summary>
    /// Starts the asset request once the bundle is loaded; returns true while still waiting for the
    /// bundle. isManifest looks the bundle up under its own name, as the manifest bundle is loaded
    /// before the variant map that renames the others exists.
    /// </summary>
    protected bool DoUpdate(bool isManifest)
    {
        // The asset is requested once; after that only the request decides completion.
        if (m_Request != null)
            return false;

        LoadedAssetBundle bundle = AssetBundleManager.instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError, isManifest);

        if (bundle != null)
        {
            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, typeof(Object));
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Done once the request is; a download error of the bundle also ends the operation, with no
    /// asset.
    /// </summary>
    public override bool IsDone()
    {
        // Return if meeting downloading error.
        if (m_Request == null && m_DownloadingError != null)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }

        return m_Request != null && m_Request.isDone;
    }

    public override string PrintState()
    {
        return m_AssetBundleName + "  " + m_AssetName + "   " + m_DownloadingError + "\n";
    }

    public override string bundleName
    {
        get { return m_AssetBundleName; }
    }

    public override void Unload()
    {
        AssetBundleManager.instance.Unload(this);
    }
}
