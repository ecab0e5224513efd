using UnityEngine;

public class CreateOnRequest : ICreateOnRequest
{
	public bool ShouldCreate() { return true; }
}

public class DontCreateOnRequest : ICreateOnRequest
{
	public bool ShouldCreate() { return false; }
}

/// <summary>
/// Keeps one shared instance per T. K decides whether reading instance may create a missing one.
/// </summary>
public class SingletonMonoBehaviour<T, K> : MonoBehaviour
	where T : SingletonMonoBehaviour<T, K>
	where K : ICreateOnRequest, new()
{
	private static T sInstance;
	private static K sCreateOnRequestBehavior;

	protected virtual bool IsDontDestroyOnLoad() { return true; }
	protected virtual bool IsOrganizedInHeriarchy() { return true; }

	public static bool exists { get { return sInstance != null && !SingletonTeardown.sIsApplicationQuitting; } }

	public static T instance
	{
		get
		{
			// After quit has started, instance only logs an error and returns whatever is cached,
			// which may be null.
			if (SingletonTeardown.sIsApplicationQuitting)
			{
				Debug.LogError( "Application is quiting, but something is still " +
							   "calling .instance on a singleton, which is going to " +
							   "return null. Use .exists before .instance on cleanup code" );
			}
			else
			{
                SingletonMonoBehaviour<T, K>.EnsureExists();
            }
			return sInstance;
		}
	}

    public static void EnsureExists()
    {
        // If we are actively quitting the application / exiting play mode, do not
        // attempt to request the singleton, or it will just force a creation at the
        // last moment, and we will never destroy it.
        // Arguably if adding data to a singleton object at application quit is important
        // we probably should tell the singleton it is okay to create itself in that condition,
        // but until such a need arises, we are going to confidently return null in this scenario.
        if (sInstance == null && !SingletonTeardown.sIsApplicationQuitting)
        {
            if (sCreateOnRequestBehavior == null)
            {
                sCreateOnRequestBehavior = new K();
            }
            if (sCreateOnRequestBehavior.ShouldCreate())
            {
                // An instance already in the scene is reused before a new GameObject is made.
                sInstance = FindObjectOfType<T>();
                if (sInstance == null)
                {
                    string sceneName = typeof(T).ToString();
                    GameObject singleton = new GameObject(sceneName);
                    sInstance = singleton.AddComponent<T>();
                }
            }
        }
    }

    public void DestroySelf()
    {
        // During quit, destruction is left to Unity and the reference is kept.
        if (SingletonTeardown.sIsApplicationQuitting)
        {
            return;
        }
        sInstance = null;
        DestroyObject(gameObject);
    }

    public virtual void OnApplicationQuit()
    {
        SingletonTeardown.sIsApplicationQuitting = true;
    }

	public virtual void Awake()
	{
		// Resets the quit flag so that entering play mode again in the editor starts fresh.
		SingletonTeardown.sIsApplicationQuitting = false;

		if (IsDontDestroyOnLoad())
		{
			DontDestroyOnLoad(gameObject);
		}

		// Only persistent singletons are grouped under the root, because a child of a persistent
		// root would itself survive scene loads.
		if (IsOrganizedInHeriarchy() && IsDontDestroyOnLoad()) 
		{
			//never destroy on load
			GameObject root = GameObject.Find( "/Singletons" );
			if( root == null )
			{
				root = new GameObject("Singletons");
			}
			// Called every time so that a root found in the scene also persists.
			DontDestroyOnLoad( root );
			//move everything thats not DontDestroyOnLoad to container
			transform.SetParent( root.transform );
		}

		// The first instance to wake up wins. A later duplicate is neither registered nor
		// destroyed.
		if (sInstance == null)
		{
			sInstance = (T)this;
		}
	}

	public virtual void OnDestroy()
	{
		// Clears the reference only when it points at this object, so destroying a duplicate
		// leaves the live one in place.
		if (sInstance == this)
		{
			sInstance = null;
		}
	}
}
public static class SingletonTeardown
{
	/// <summary>
	/// Shared by every singleton type, so one quit stops all of them from creating new instances.
	/// </summary>
	public static bool sIsApplicationQuitting = false;
}
