using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// AssetBundleLoadOperation points to operations as they load asset bundles,
/// allowing for managers to work with coroutines and to check when asset bundles
/// are loaded
/// </summary>
public abstract class AssetBundleLoadOperation : IEnumerator
{
    // each operation must implement Update-ing, since we are not using Unity's
    // coroutine or Thread system
    abstract public bool Update();

    // each operation must implement printing the state of its operation
    abstract public string PrintState();

    // each operation must implements it's loaded/completion state
    abstract public bool IsDone();
    /// <summary>
    /// Update returns true while the operation still wants further Update calls.
    /// </summary>
    abstract public string bundleName { get; }
    abstract public void Unload();

    //we are using our own coroutines in AssetBundleManager to enable cross platform support
    //sometimes we cannot reach down to Unity's coroutines, so we have to emulate some of their functionality
    //with this, which "joins" the two protocols
    public object Current { get { return null; } }
    /// <summary>
    /// A coroutine that yields an operation waits until IsDone is true; MoveNext never calls
    /// Update, so the manager must keep updating it.
    /// </summary>
    public bool MoveNext()
    {
        return !IsDone();
    }

    /// <summary>
    /// Rewinding is not supported; this is a no-op.
    /// </summary>
    public void Reset()
    {
    }
}

/// <summary>
/// An asset bundle that represents an asset bundle file
/// </summary>
public class AssetBundleLoadAssetBundleOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;

    protected string m_DownloadingError;
    private bool done = false;

    public AssetBundleLoadAssetBundleOperation(string assetbundleName)
    {
        m_AssetBundleName = assetbundleName;
        done = false;
    }

    /// <summary>
    /// Check if the asset bundle is done downloading
    /// </summary>
    override public bool Update()
    {
        // The error is refreshed on every poll; the bundle counts as loaded only once it is
        // returned, and a reported error also completes the operation.
        LoadedAssetBundle bundle = AssetBundleManager.instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError, false);

        done = bundle != null;
        return !done;
    }

    override public bool IsDone()
    {
        return done || m_DownloadingError != null;
    }

    override public string PrintState()
    {
        return m_AssetBundleName + "   " + m_DownloadingError + "\n";
    }

    public override string bundleName
    {
        get { return m_AssetBundleName; }
    }

    /// <summary>
    /// Unloads asset bundle operation
    /// </summary>
    public override void Unload()
    {
        AssetBundleManager.instance.Unload(this);
    }
}

public class AssetBundleLoadSimulatedAssetBundleOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    protected string m_DownloadingError;
    private bool done = false;

    public AssetBundleLoadSimulatedAssetBundleOperation(string assetbundleName)
    {
        m_AssetBundleName = assetbundleName;
        // Simulated bundles count as loaded from construction, so Update never has work to do.
        done = true;
    }

    public override bool Update()
    {
        return !done;
    }

    public override bool IsDone()
    {
        return done;
    }

    public override string PrintState()
    {
        return m_AssetBundleName;
    }

    public override string bundleName
    {
        get { return m_AssetBundleName; }
    }

    /// <summary>
    /// Unloads the asset bundle operation. 
    /// </summary>
    public override void Unload()
    {
        AssetBundleManager.instance.Unload(this);
    }
}

/// <summary>
/// Finishes at once and has no bundle name.
/// </summary>
public class AssetBundleLoadLevelSimulationOperation : AssetBundleLoadOperation
{
    /// <summary>
    /// No Operation on Update
    /// </summary>
    public override bool Update()
    {
        return false;
    }

    public override bool IsDone()
    {
        return true;
    }

    public override string PrintState()
    {
        return string.Empty;
    }

    public override string bundleName
    {
        get { return string.Empty; }
    }

    public override void Unload()
    {
    }
}

/// <summary>
/// An asset bundle unload operation just unloads the bundle
/// </summary>
public class AssetBundleUnloadOperation : AssetBundleLoadOperation
{
    string assetBundleName;

    public AssetBundleUnloadOperation(string name)
    {
        assetBundleName = name;
    }

    /// <summary>
    /// No update, returns false
    /// </summary>
    public override bool Update()
    {
        return false;
    }

    public override bool IsDone()
    {
        return true;
    }

    public override string PrintState()
    {
        return string.Empty;
    }

    public override string bundleName
    {
        get { return assetBundleName; }
    }

    public override void Unload()
    {
    }
}

/// <summary>
/// An asset bundle load level operation loads a level from the asset bundle
/// </summary>
public class AssetBundlLoadLevelOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    protected string m_SceneName;
    protected bool m_IsAdditive;
    protected string m_DownloadingError;
    protected AsyncOperation m_Request;

    public AssetBundlLoadLevelOperation(string assetbundleName, string sceneName, bool isAdditive)
    {
        m_AssetBundleName = assetbundleName;
        m_SceneName = sceneName;
        m_IsAdditive = isAdditive;
    }

    /// <summary>
    /// If the bundle has been loaded, run Scene Manager's async operation to load level
    /// </summary>
    public override bool Update()
    {
        // The scene load is started once; after that only the AsyncOperation decides completion.
        if (m_Request != null)
            return false;

        LoadedAssetBundle bundle = AssetBundleManager.instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError, false);

        if (bundle != null)
        {
            m_Request = SceneManager.LoadSceneAsync(m_SceneName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Checks to see if the load operation has occurred. If there is an error,
    /// the method logs to unity's debug for the error the exits as complete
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
        return m_AssetBundleName + "  " + m_SceneName + "   " + m_DownloadingError + "\n";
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

/// <summary>
/// Asset Bundle Load Asset Operation loads an asset from an asset bundle with a name
/// given by the user
/// </summary>
public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
    /// <summary>
    /// Total method for returning an asset
    /// </summary>
    public abstract Object GetAsset();
}

/// <summary>
/// In the simulation, the asset bundle operation returns an real object
/// </summary>
public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
    Object m_SimulatedObject;

    public AssetBundleLoadAssetOperationSimulation(Object simulatedObject)
    {
        m_SimulatedObject = simulatedObject;
    }

    public override Object GetAsset()
    {
        return m_SimulatedObject;
    }

    public override bool Update()
    {
        return false;
    }

    public override bool IsDone()
    {
        return true;
    }

    public override string PrintState()
    {
        return string.Empty;
    }

    public override string bundleName
    {
        get { return string.Empty; }
    }

    public override void Unload()
    {
    }
}

/// <summary>
/// AssetBundleLoadManifestOperation loads the asset bundle manifest
/// and hands it to the AssetBundleManager
/// </summary>
public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
{
    public AssetBundleLoadManifestOperation(string bundleName, string assetName)
        : base(bundleName, assetName)
    {

    }

    public override bool Update()
    {
        base.DoUpdate(true);

        if (m_Request != null && m_Request.isDone)
        {
            //Fetch asset from asset bundle that was loaded successfully
            Object obj = GetAsset();
            if(obj == null)
            {
                this.m_DownloadingError = "Asset Bundle Manifest was null object!";
                Debug.LogError("Asset Bundle Manifest was null object!");
                return true;
            }

            AssetBundleManifest manifest = obj as AssetBundleManifest;
            if(manifest == null)
            {
                this.m_DownloadingError = "Asset Bundle Manifest was not null, but was not manifest " + obj;
                Debug.LogError("Asset Bundle Manifest was not null, but was not manifest " + obj);
                return true;
                   
            }

            SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.assetBundleManifest = manifest;
            return false;
        }


        return true;
    }

    public override void Unload()
    {
        SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.Unload(this);
    }

}

public class AssetBundleLoadAllScenesOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    protected string m_DownloadingError;
    protected List<AsyncOperation> m_Requests;

    public AssetBundleLoadAllScenesOperation(string assetbundleName)
    {
        m_AssetBundleName = assetbundleName;
    }

    public override bool Update()
    {
        if (m_Requests != null)
        {
            // Stepping i back after RemoveAt keeps the loop from skipping the element that moved
            // into slot i.
            for (int i = 0; i < m_Requests.Count; i++)
            {
                if (m_Requests[i].isDone)
                {
                    m_Requests.RemoveAt(i);
                    i--;
                }
            }

            return m_Requests.Count != 0;
        }

        LoadedAssetBundle bundle = AssetBundleManager.instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError, false);

        if (bundle != null)
        {

            // Creating the list ends the waiting phase, so later calls only poll the started
            // requests; a bundle with no scenes is done on the next check.
            m_Requests = new List<AsyncOperation>();

            string[] scenePaths = bundle.m_AssetBundle.GetAllScenePaths();

            for (int i = 0; i < scenePaths.Length; ++i)
            {
                string path = scenePaths[i];
                // Scene loads take a bare name, e.g. "Assets/Scenes/Level1.unity" becomes
                // "Level1"; 6 is the length of ".unity".
                if (path.Contains("/"))
                {
                    path = path.Substring( path.LastIndexOf("/") + 1 );
                }

                if (path.EndsWith(".unity"))
                {
                    path = path.Substring(0, path.Length - 6);
                }
                
                
                m_Requests.Add( SceneManager.LoadSceneAsync(path, LoadSceneMode.Additive) );
            }
        }
   
        // Returns true even right after starting the loads, so completion is checked on the next
        // Update.
        return true;
    }

    public override bool IsDone()
    {
        // Return if meeting downloading error.
        // m_DownloadingError might come from the dependency downloading.
        if (m_Requests == null && m_DownloadingError != null)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }

        return m_Requests != null && m_Requests.Count == 0;
    }

    public override string PrintState()
    {
        return m_AssetBundleName + "   " + m_DownloadingError + " requests: " + ((m_Requests == null) ? "null" : m_Requests.Count.ToString()) + " done: " + IsDone().ToString();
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

/// <summary>
/// A loaded bundle with a reference count that starts at 1 for the first user.
/// </summary>
public class LoadedAssetBundle
{
    public AssetBundle m_AssetBundle;
    public int m_ReferencedCount;

    public LoadedAssetBundle(string name, AssetBundle assetBundle, int refCount = 1)
    {
        m_AssetBundle = assetBundle;
        // The bundle is renamed to the key it is stored under, and a null bundle throws
        // NullReferenceException here.
        m_AssetBundle.name = name;
        m_ReferencedCount = refCount;
    }

}
