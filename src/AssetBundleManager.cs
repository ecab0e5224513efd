using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using TalreRia;
using TalreRia.Net;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using BundleVariantLevel = AssetBundleManager.BundleVariantLevel;
using Debug = UnityEngine.Debug;

public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>
{
    private const int MAX_ASSET_LOAD_LOG_COUNT = 10;

    public UnityAction<string> OnDownloadBegin;
    public UnityAction<string, float> OnDownloadProgress;
    public UnityAction<string, string> OnDownloadFinished;
    public UnityAction<string, string> OnDownloadError;

    private Dictionary<string, string> variantMap;
    private HashSet<string> allBundleNames;
    private List<DownloadWithRetry> downloadingWWW = new List<DownloadWithRetry>();
    private Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
    private Dictionary<string, string> downloadingErrors = new Dictionary<string, string>();
    private List<AssetBundleLoadOperation> inProgressOperations = new List<AssetBundleLoadOperation>();
    private Dictionary<string, string[]> dependencyMap = new Dictionary<string, string[]>();
    private Queue<AssetBundleLoadOperation> bundlesToUnload = new Queue<AssetBundleLoadOperation>(20);
    private Stopwatch updateTimer = new Stopwatch();

    #region class accessors

	public static float maxMsPerFrame = 10; // tunable, the amount of time per frame that we allow to be used on asset bundles

    public string baseDownloadUrl { get; private set; }

	public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
	{
		switch (platform)
		{
		case RuntimePlatform.Android:
			return "android";
		case RuntimePlatform.IPhonePlayer:
			return "ios";
		case RuntimePlatform.WindowsPlayer:
			return "win64";
		case RuntimePlatform.OSXPlayer:
			return "osx";
		case RuntimePlatform.WebGLPlayer:
			return "webgl";
		default:
			return null;
		}
	}

	public static string GetPlatformFolderForAssetBundles()
	{
		return GetPlatformFolderForAssetBundles( Application.platform );
	}

	private static BundleVariantLevel _variantLevel = BundleVariantLevel.hd;
    public static BundleVariantLevel variantLevel 
    {
        get
        {
            return _variantLevel;
        }

        set
        {
            if (_variantLevel != value)
            {
                _variantLevel = value;
                if (instance.isReady)
                {
                    Debug.LogError("Regenerating bundle map after initialization, this will cause a glitch, 2+ megs of alloc, etc");
                    instance.GenerateVariantMap();
                }
            }
        }
    }

    private AssetBundleManifest _assetBundleManifest;
    public AssetBundleManifest assetBundleManifest
    {
        get { return _assetBundleManifest; }
        set
        {
            if(value != null)
            {
				_assetBundleManifest = value;
                GenerateVariantMap();
            }
            else
            {
                Debug.LogError("null asset bundle manifest not allowed");
            }
        }
    }

    public IEnumerator LoadAllFromAssetBundle<T>( string assetBundleName, List<T> result ) where T : UnityEngine.Object
    {
        if(result==null)
        {
            result = new List<T>();
        }
        else
        {
            result.Clear();
        }

        assetBundleName = RemapVariantName( assetBundleName );
        
        LoadAssetBundleInternal( assetBundleName );
        
        string err = null;
        LoadedAssetBundle lab = GetLoadedAssetBundle( assetBundleName, out err );

        while( lab == null && string.IsNullOrEmpty( err ) )
        {
            lab = GetLoadedAssetBundle( assetBundleName, out err );
            yield return null;
        }

        if(string.IsNullOrEmpty( err ) )
        {
            AssetBundleRequest req = lab.m_AssetBundle.LoadAllAssetsAsync<T>();

            while(!req.isDone)
            {
                yield return null;
            }

            if(req.allAssets != null && req.allAssets.Length > 0 )
            {
                result.AddRange( ConvertObjects<T>( req.allAssets ) );
            }
        }

        result = null;
    }

    public string PrintLoadingState()
    {
        string listState = "DownloadingWWW\n";
        for (int i = 0; i < downloadingWWW.Count; ++i)
        {
            DownloadWithRetry dwt = downloadingWWW[i];
			listState += dwt.assetBundleName + "  refs: " + dwt.refCount + "  retry: " + dwt.retry + "   " + dwt.download.error + "\n";
        }
        
        listState += "InProgress\n";
        foreach (AssetBundleLoadOperation op in inProgressOperations)
        {
            listState += op.PrintState();
        }
        return listState;
    }
    public int FileCount(string assetBundleName)
    {
        int count = 1;
        assetBundleName = RemapVariantName(assetBundleName);

        string[] dependecies;
        
        if (!dependencyMap.TryGetValue(assetBundleName, out dependecies))
        {
            dependecies = BuildDependencyEntry(assetBundleName);
        }
        count += dependecies.Length;

        return count;
    }
    #endregion


    #region validation helpers

    public bool ExistsAndBundleIsDownloaded( string assetBundleName, string assetName )
    {
        string error;
        LoadedAssetBundle lab = GetLoadedAssetBundle( assetBundleName, out error );
        if(lab == null || !lab.m_AssetBundle.Contains(assetName))
        {
            return false;
        }

        return true;
    }

    public static T[] ConvertObjects<T>(UnityEngine.Object[] objs) where T : UnityEngine.Object
    {
        T[] result = new T[objs.Length];
        for(int i = 0; i < objs.Length; i++)
        {
            result[i] = ConvertObject<T>( objs[i] );
        }

        return result;
    }

    public static T ConvertObject<T>( UnityEngine.Object o ) where T : UnityEngine.Object
    {
        GameObject go = o as GameObject;
        if(go != null && typeof(T).IsSubclassOf( typeof( UnityEngine.Component ) ))
        {
            return go.GetComponent<T>();
        }

        return o as T;
    }

	// returns true if it is loading, useful for splash screens and loading screens where we want to pause, for instance, until the scenes are is loaded apart from the rest content
    public bool isLoading
    {
        get { return downloadingWWW.Count > 0 || inProgressOperations.Count > 0; }
    }

    #endregion
    #region downloading helpers

    // This is non-blocking, note we check all dependencies too.
    public LoadedAssetBundle GetLoadedAssetBundle( string assetBundleName, out string error, bool isManifest = false )
    {
        error = null;
        if (!isManifest)
        {
            assetBundleName = RemapVariantName(assetBundleName);
        }
        LoadedAssetBundle bundle = null;

        loadedAssetBundles.TryGetValue(assetBundleName, out bundle);


        if (bundle == null)
        {
            
            // previously loaded an error, return it
            if (downloadingErrors.TryGetValue(assetBundleName, out error))
            {
                // this bundle has error on download, no reason to actually retry the bundle.
                return null;                                   
            }
            
            return null;
        }

        string[] dependencies = null;

        if(!dependencyMap.TryGetValue(assetBundleName, out dependencies))
        {
            return bundle;
        }

        // Make sure all dependencies are loaded
        for (int i = 0; i < dependencies.Length; i++)
        {
            string dependencyName = dependencies[i];
            
            LoadedAssetBundle dependentBundle;
            
            loadedAssetBundles.TryGetValue(dependencyName, out dependentBundle);

            if (dependentBundle == null)
            {
                // previously loaded an error, return it
                if (downloadingErrors.TryGetValue(dependencyName, out error))
                {
                    return bundle;                        // return as bundle is OK, its the sub bundle in error, which we return in error
                }

                // we can't return an error we don't know about, so return null
                return null;
            }
        }
        
        return bundle;
    }

    #endregion
    #region setup and init
    public void Init( AssetConfig assetConfig )
    {
        StartCoroutine(InitFromStreamingAssetOrServer(assetConfig));
    }

    IEnumerator InitFromStreamingAssetOrServer(AssetConfig assetConfig)
    {
        InitDownloadPath(assetConfig, true);
        var www = new WWW(baseDownloadUrl + variantLevel.ToString() + ".manifest");
        yield return www;
        if(!string.IsNullOrEmpty(www.error))
        {
            InitDownloadPath(assetConfig, false);
        }
        DownloadBundleInternal(variantLevel.ToString(), true);
        var operation = new AssetBundleLoadManifestOperation(variantLevel.ToString(), "AssetBundleManifest");
        inProgressOperations.Add(operation);
    }

    public bool isReady { get; private set; }

    // Build the base url bundles are downloaded from.
    void InitDownloadPath(AssetConfig config, bool useStreamingAssets)
    {
        var platformFolderForAssetBundles = GetPlatformFolderForAssetBundles();
        var dataFolder = variantLevel.ToString();
        if (useStreamingAssets)
        {
            baseDownloadUrl = Application.streamingAssetsPath + "/" + platformFolderForAssetBundles;
            baseDownloadUrl = baseDownloadUrl + "/asset_bundles/" + dataFolder + "/";
        }
        else
        {
            baseDownloadUrl = config.assetServer + "bundles/" + platformFolderForAssetBundles + "/";
            baseDownloadUrl = baseDownloadUrl + BuildVersion.ClientVersion + "/" + config.assetBundleVersion + "/";
            baseDownloadUrl = baseDownloadUrl + dataFolder + "/";
        }
    }

    // Returns an AssetBundleLoadOperation object that can be yielded to wait for the bundle to load.
    public AssetBundleLoadOperation LoadAssetBundle(string assetBundleName)
    {
        AssetBundleLoadOperation operation = null;

        assetBundleName = RemapVariantName(assetBundleName);
        LoadAssetBundleInternal(assetBundleName);
        operation = new AssetBundleLoadAssetBundleOperation(assetBundleName);

        inProgressOperations.Add(operation);

        return operation;
    }

    // Loads a given asset bundle, checking all the dependencies.
    void LoadAssetBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest = false)
    {
        if (!isLoadingAssetBundleManifest)
        {
            assetBundleName = RemapVariantName(assetBundleName);
        }

        // Check if the assetBundle has already been processed.
        DownloadBundleInternal(assetBundleName, isLoadingAssetBundleManifest);

        // If it hasn't, the list of dependencies won't be returned. Otherwise start loading all the dependencies
        if (!isLoadingAssetBundleManifest)
        {
            LoadDependencies(assetBundleName);
        }
    }

    public HashSet<string> GetAllAssetBundleNames()
    {
        if (allBundleNames == null || allBundleNames.Count == 0)
        {
            allBundleNames = new HashSet<string>(assetBundleManifest.GetAllAssetBundles());
        }

        return allBundleNames;
    }

    public bool AssetBundleExists(string name)
    {
        name = RemapVariantName(name);
        return GetAllAssetBundleNames().Contains(name);
    }

    // builds a table of variant names to the highest quality version available
    public void GenerateVariantMap()
    {
        variantMap = new Dictionary<string, string>();

        if (assetBundleManifest == null)
        {
            return;
        }

        var variants = assetBundleManifest.GetAllAssetBundlesWithVariant();

#if UNITY_WEBGL
        var tempBundleList = new List<string>();
        for (var i=0;i<variants.Length;i++)
        {
            if (variants[i].Contains(_variantLevel.ToString()))
            {
                tempBundleList.Add(variants[i]);
            }
        }
        variants = tempBundleList.ToArray();
#endif

        if (variants == null || variants.Length == 0)
        {
            variants = new string[0];
            isReady = true;
            return;
        }

        int numVariants = (int)BundleVariantLevel.numVariants;

        string languageSuffix = string.Empty;
        if (LanguageManager.CurrentLanguage != LanguageManager.ISOLanguage.EN)
            languageSuffix = "_" + LanguageManager.CurrentLanguage.ToString().ToLower();

        string[] nativeVariant = new string[numVariants];

        for (int i = 0; i < variants.Length; ++i)
        {
            if (string.IsNullOrEmpty(variants[i]))
            {
                Debug.LogError("bundle with variant name is null");
                continue;
            }

            if (!variants[i].Contains("."))
            {
                Debug.LogError("Bundle with variant without variant in it " + variants[i]);
                continue;
            }

            var nameAndVariant = variants[i].Substring(0, (variants[i].IndexOf(".")));

            string highestAvailableVariant = null;

            for (int j = 0; j < numVariants; ++j)
            {
                nativeVariant[j] = null;

                BundleVariantLevel variant = (BundleVariantLevel)j;

                string nameWithVariant = nameAndVariant + "." + variant.ToString();

                int index = Array.IndexOf<string>(variants, nameWithVariant);

                if (index >= 0)
                {
                    // not the selected variant? consider this is a native version instead
                    // i.e. we want normal and this is HD
                    if (variantLevel != variant)
                    {
                        // we have a native variant
                        nativeVariant[j] = nameWithVariant;
                    }

                    // store the highest variant option, that is lower than the current selected one.
                    if (highestAvailableVariant == null || j <= (int)variantLevel)
                    {
                        highestAvailableVariant = nameWithVariant;
                    }
                }
            }

            if (!string.IsNullOrEmpty(highestAvailableVariant))
            {
                variantMap[nameAndVariant] = highestAvailableVariant;

                // replace variant name if found. note default version is loaded if we don't find any.
                for (int j = 0; j < numVariants; ++j)
                {
                    string variantName = nativeVariant[j];
                    if (!string.IsNullOrEmpty(variantName))
                    {
                        // we want native as well, so attempt to load this bundle with whatever language pack was desired.
                        if (!string.IsNullOrEmpty(languageSuffix))
                        {
                            var withLanguage = highestAvailableVariant + languageSuffix;
                            if (GetAllAssetBundleNames().Contains(withLanguage))
                            {
                                highestAvailableVariant = withLanguage;
                            }
                        }
                        variantMap[variantName] = highestAvailableVariant;
                    }
                }
            }
        }

        variants = null;
        
        GC.Collect();

        isReady = true;
    }

    public string RemapVariantName(string assetBundleName)
    {
        if (string.IsNullOrEmpty(assetBundleName))
        {
            Debug.LogError("Trying to load null asset bundle");
            return assetBundleName;
        }

        string newVariantName = null;

        if (variantMap != null && variantMap.TryGetValue(assetBundleName, out newVariantName))
        {
            return newVariantName;
        }

        return assetBundleName;
    }
#endregion
	#region loading and download

    private void DownloadBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest)
    {
        if (string.IsNullOrEmpty(assetBundleName))
        {
            UnityEngine.Debug.LogWarning("assetBundleName not provided");
        }

        LoadedAssetBundle bundle = null;
        
        loadedAssetBundles.TryGetValue(assetBundleName, out bundle);

        if (bundle != null)
        {
            bundle.m_ReferencedCount += 1;
            return;
        }

        for (int i = 0; i < downloadingWWW.Count; ++i)
        {
            if (downloadingWWW[i].assetBundleName == assetBundleName )
            {
                downloadingWWW[i].refCount += 1;
                return;
            }
        }

        if (string.IsNullOrEmpty(baseDownloadUrl))
        {
            UnityEngine.Debug.LogWarning("baseDownloadUrl not provided");
        }

        WWW download = null;
        string url = baseDownloadUrl + assetBundleName;

        // For manifest assetbundle, always download it as we don't have hash for it.
        if (isLoadingAssetBundleManifest)
        {
            download = new WWW(url);
        }
        else
        {
            if (assetBundleManifest == null)
            {
                UnityEngine.Debug.LogWarning("assetBundleManifest was null");
                return;
            }

            Hash128 hash = assetBundleManifest.GetAssetBundleHash(assetBundleName);
            if (!hash.isValid)
            {
                downloadingErrors[assetBundleName] = string.Format("{0} is not in the manifest", assetBundleName);
                return;
            }

            download = WWW.LoadFromCacheOrDownload(url, hash, 0);
        }

        downloadingWWW.Add(new DownloadWithRetry(assetBundleName, download));
        if( OnDownloadBegin != null )
        {
            OnDownloadBegin( assetBundleName );
        }
    }

    private string[] BuildDependencyEntry(string assetBundleName)
    {
        // Get dependecies from the AssetBundleManifest object..
        string[] dependencies = assetBundleManifest.GetAllDependencies(assetBundleName);

        if (dependencies.Length == 0)
        {
            dependencyMap[assetBundleName] = dependencies;
            return dependencies;
        }

        List<string> remappedDependencies = new List<string>(dependencies.Length);

		// only add unique dependencies to the list, also check for self referrential dependencies.
		for (var i = 0; i < dependencies.Length; ++i)
		{
			dependencies[i] = RemapVariantName (dependencies[i]);

			if (!remappedDependencies.Contains (dependencies[i]) && assetBundleName != dependencies[i])
			{
				remappedDependencies.Add (dependencies[i]);
			}
		}

		dependencies = remappedDependencies.ToArray();

        dependencyMap[assetBundleName] = dependencies;

		return dependencies;
    }

	private void LoadDependencies(string assetBundleName)
	{
		if (assetBundleManifest == null)
		{
			Debug.LogError("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
			return;
		}

		// Get dependecies from the AssetBundleManifest object..
		string[] dependencies;

		if (!dependencyMap.TryGetValue(assetBundleName, out dependencies))
		{
			dependencies = BuildDependencyEntry(assetBundleName);
		}

		// Record and load all dependencies.
		for (int i = 0; i < dependencies.Length; i++)
		{
			DownloadBundleInternal(dependencies[i], false);
		}
	}

    // Queue an AssetBundleLoadOperation to be unloaded once it is done.
    public void Unload(AssetBundleLoadOperation op)
    {
        bundlesToUnload.Enqueue(op);
    }

    void UnloadDependencies(string assetBundleName)
    {
        string[] dependencies = null;

        if (!dependencyMap.TryGetValue(assetBundleName, out dependencies))
        {
            return;
        }

        // Unload all dependencies.
        for (int i = 0; i < dependencies.Length; i++)
        {
			// this can cause double unloading of dependencies, which may fail to give an error and just unload the bundle a second time.
            UnloadAssetBundleInternal(dependencies[i]);
        }       
    }

    private DownloadWithRetry GetDownloadingWWW(string assetBundleName)
    {
        for (int i = 0; i < downloadingWWW.Count; ++i)
        {
            if (downloadingWWW[i].assetBundleName == assetBundleName)
            {
                return downloadingWWW[i];
            }
        }
        return null;
    }

    // return whether a download was ongoing
    private bool RemoveDownload(string assetBundleName)
    {
        // if we are currently downloading it, decrement the download count..
        var dwt = GetDownloadingWWW(assetBundleName);
        if (dwt != null)
        {
            dwt.refCount -= 1;
            return true;
        }

        return false;
    }

    void UnloadAssetBundleInternal(string assetBundleName)
    {
        assetBundleName = RemapVariantName(assetBundleName);

        if (RemoveDownload(assetBundleName))
        {
            return;
        }

        string error;
        LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
        if (bundle == null)
        {
            Debug.LogWarning("Trying to unload asset bundle which is already unloaded: " + assetBundleName);
            return;
        }

        bundle.m_ReferencedCount -= 1;
        // If no one else uses the asset bundle, we can unload it.
        if (bundle.m_ReferencedCount == 0)
        {
            if (bundle.m_AssetBundle != null)
            {
                bundle.m_AssetBundle.Unload(true);
                bundle.m_AssetBundle = null;
            }

            loadedAssetBundles.Remove(assetBundleName);

            // After loading asset bundle, dependencies are record.
            UnloadDependencies(assetBundleName);
            dependencyMap.Remove(assetBundleName);
        }
    }

    /// <summary>
    /// Restarts a failed download; only a not found response counts towards the retry limit.
    /// </summary>
    /// <param name="dwt"></param>
    private void Retry(DownloadWithRetry dwt)
    {
        // download failed.
        WWW download = dwt.download;

        HttpStatusCode statusCode = WebRequestUtil.GetStatusCode(download);

        if (dwt.retry < 2)
        {
            string originalUrl = download.url;
            dwt.download.Dispose();
            dwt.download = new WWW(originalUrl);

            if(statusCode == HttpStatusCode.NotFound)
            {
                ++dwt.retry;
            }

            return;
        }

        // this may not always be the correct error to report (i.e. timeout) 
        string error = string.IsNullOrEmpty(download.error) ? string.Format("{0} downloaded without an asset bundle", dwt.assetBundleName) : download.error;
        downloadingErrors[dwt.assetBundleName] = error;

		if(OnDownloadError != null)
			OnDownloadError(dwt.assetBundleName, error);

		if(OnDownloadFinished != null)
			OnDownloadFinished(dwt.assetBundleName, error);

        downloadingWWW.Remove(dwt);
        download.Dispose();
    }

    void Update()
    {
        updateTimer.Reset();
        updateTimer.Start();
        // process partial bundles
        bool byteDownloadComplete = true;

        // Collect all the finished WWWs.
        if (downloadingWWW.Count > 0 && byteDownloadComplete)
        {
            for (int i = 0; i < downloadingWWW.Count; ++i)
            {
                DownloadWithRetry dwt = downloadingWWW[i];
                WWW download = dwt.download;

                // didn't make it..
                if(download.error != null )
                {
                    Retry(dwt);
                    continue;
                }

                if (download.isDone)
                {
                    int refCount = downloadingWWW[i].refCount;

                    AssetBundle bundle = download.assetBundle;

                    if (refCount > 0)
                    {
                        if(bundle == null)
                        {
                            Debug.LogError("Asset Bundle downloaded is null, name: " + dwt.assetBundleName + " retry: " + dwt.retry );
                            dwt.retry++;
                            Retry(dwt);
                            continue;
                        }

                        loadedAssetBundles.Add(dwt.assetBundleName, new LoadedAssetBundle(dwt.assetBundleName, bundle, refCount));
                    }
                    else
                    {
                        // process the bundle when it is unloaded.. and set the initial ref count  to one avoid invalidating it
                        Unload(new AssetBundleUnloadOperation(dwt.assetBundleName));
                        loadedAssetBundles.Add(dwt.assetBundleName, new LoadedAssetBundle(dwt.assetBundleName, bundle, 1));
                    }

					if(OnDownloadFinished != null)
						OnDownloadFinished(dwt.assetBundleName, download.error);

                    downloadingWWW.RemoveAt(i);
                    --i;

                    // remove download from cache but DONT dismiss asset bundle content.
                    download.Dispose();
                }
                else
                {
					if (OnDownloadProgress != null)
						OnDownloadProgress(dwt.assetBundleName, download.progress);
                }

                updateTimer.Stop();
                if (updateTimer.ElapsedMilliseconds > maxMsPerFrame)
                {
                    break;
                }
                else
                {
                    updateTimer.Start();
                }
            }
        }

        updateTimer.Stop();

        // Update all in progress operations
        int index = 0;

        while( index < inProgressOperations.Count )
        {
            if(!inProgressOperations[index].Update() )
            {
                inProgressOperations.RemoveAt( index );
            }
            else
            {
                ++index;
            }
        }

        // once we've hit max unloads during this frame, give up working, don't need to be able to unload much faster than we're loading 
        int maxUnloados = bundlesToUnload.Count;
        for (int count = 0; count < maxUnloados; count++)
        {
            AssetBundleLoadOperation op = bundlesToUnload.Dequeue();

            if (!op.IsDone())
            {
                bundlesToUnload.Enqueue( op );
                continue;
            }

            UnloadAssetBundleInternal(op.bundleName);
            
        }
    }

    #endregion
    #region API for level, bundle and asset loading to be retrievd

    // Starts a load operation for an asset from the given asset bundle.
    public AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName)
    {
        AssetBundleLoadAssetOperation operation = null;
        assetBundleName = RemapVariantName(assetBundleName);

        LoadAssetBundleInternal(assetBundleName);
        operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName);

        inProgressOperations.Add(operation);

        var result = operation as AssetBundleLoadAssetOperation;

        return result;
    }

    // Starts a load operation for a level from the given asset bundle.
    public AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
    {
        AssetBundleLoadOperation operation = null;
        assetBundleName = RemapVariantName(assetBundleName);
        assetBundleName = RemapVariantName(assetBundleName);

        LoadAssetBundleInternal(assetBundleName);
        operation = new AssetBundlLoadLevelOperation(assetBundleName, levelName, isAdditive);

        inProgressOperations.Add(operation);

        return operation;
    }

    // Starts a load operation for all levels from the given asset bundle.
    public AssetBundleLoadOperation LoadAllLevelsAsyncAddative(string assetBundleName)
    {
        AssetBundleLoadOperation operation = null;
        assetBundleName = RemapVariantName(assetBundleName);
        assetBundleName = RemapVariantName(assetBundleName);

        LoadAssetBundleInternal(assetBundleName);
        operation = new AssetBundleLoadAllScenesOperation(assetBundleName);

        inProgressOperations.Add(operation);

        return operation;
    }

    #endregion

    private class DownloadWithRetry
    {
        public string assetBundleName;
        public WWW download;
        public int retry;
        public int refCount = 1;

        public DownloadWithRetry(string nm, WWW dl)
        {
            download = dl;
            retry = 0;
            assetBundleName = nm;
        }
    }

    public enum BundleVariantLevel
    {
        ld = 0,
        sd = 1,
        hd = 2,
        xd = 3,
        numVariants = 4,
    }
}
