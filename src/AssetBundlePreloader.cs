/*
 * Preloads bundles so they are cached before they are needed. BeginPreload remaps each requested
 * name to its variant and collects that bundle and its dependencies whose manifest hash is not
 * already in Unity's cache. If any are missing, it starts a manager load for each requested bundle
 * and, every frame, drives a loading-bar task from CountLeft until nothing is pending. The
 * operations are kept in ops so that a later EndPreload can unload them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundlePreloader
{
	AssetBundleLoadOperation[] ops;

	public IEnumerator BeginPreload( string[] assetBundleNames )
	{
        AssetBundleManager mgr = AssetBundleManager.instance;
        AssetBundleManifest manifest = mgr.assetBundleManifest;

	    if( manifest == null ) yield break;

	    var loads = new List<string>();
	    var paths = new List<string>();

	    // One slot per requested name, filled only once it is known that something must be
	    // downloaded.
	    ops = new AssetBundleLoadOperation[assetBundleNames.Length];

	    for( int i = 0; i < assetBundleNames.Length; i++ )
	    {
	        string assetBundleName = assetBundleNames[i];
	        assetBundleName = mgr.RemapVariantName( assetBundleName );
	        var deps = mgr.assetBundleManifest.GetAllDependencies( assetBundleName );

	        string path = mgr.baseDownloadUrl + assetBundleName;

	        if( !Caching.IsVersionCached( path, manifest.GetAssetBundleHash( assetBundleName ) ) )
	        {
	            loads.Add( assetBundleName );
	            paths.Add( path );
	        }

	       
	        // Dependencies are not de-duplicated across requested bundles, so a shared one can
	        // appear in loads twice and is counted twice.
	        for( int x =0; x < deps.Length; x++ )
	        {
	            string dep = mgr.RemapVariantName( deps[x] );
	            path = mgr.baseDownloadUrl + dep;

                if (!Caching.IsVersionCached(path, manifest.GetAssetBundleHash(dep)))
                {
                    loads.Add( dep );
                    paths.Add( path );
                }
	        }
        }
        
        if( loads.Count == 0 )
        {
            yield break;
        }

        // The unremapped names are passed because LoadAssetBundle remaps them itself; it also
        // queues dependency downloads through the manager.
        for (int i = 0; i < assetBundleNames.Length; ++i)
        {
            ops[i] = mgr.LoadAssetBundle( assetBundleNames[i] );
        }

        LoadingBarPanel.StartTask( "preload_bundles", "preload_bundles", true, true );

        int left = loads.Count;
        while ( left > 0 )
        {
            // Progress is computed before the recount, so it trails by one frame; with 4 loads and
            // 3 left it shows 0.25.
            LoadingBarPanel.SetTaskProgress( "preload_bundles", 1f - (float)left / (float)loads.Count );
            left = CountLeft( mgr, manifest, paths, loads );
            yield return null;
        }

        LoadingBarPanel.EndTask( "preload_bundles" );   
	}

	/// <summary>
	/// Counts entries still waiting; BeginPreload's loop ends when this returns zero.
	/// </summary>
	int CountLeft( AssetBundleManager mgr, AssetBundleManifest manifest, List<string> paths, List<string> loads )
    {
        int count = 0;
        string error;
        for( int i = 0; i < loads.Count; i++ )
        {
            // A bundle the manager has loaded or given up on is no longer waited for: a retried
            // download does not go through the cache, and a failed one never reaches it.
            if( !Caching.IsVersionCached( paths[i], manifest.GetAssetBundleHash( loads[i] ) )
                && mgr.GetLoadedAssetBundle( loads[i], out error ) == null && error == null )
            {
                count++;
            }
        }

        return count;
    }

    public void EndPreload()
    {
        if (ops == null) return;

        for (int i = 0; i < ops.Length; i++)
        {
            if (ops[i] != null)
            {
                ops[i].Unload();
            }
        }

        // Clearing ops makes a repeated call do nothing.
        ops = null;
    }
}
