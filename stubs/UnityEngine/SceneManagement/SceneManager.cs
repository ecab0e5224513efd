// Stand-in for UnityEngine.SceneManagement: scenes are loaded by name at the end of the frame; no scene content is
// written here, so a loaded scene holds nothing but what its sceneLoaded listeners create.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal Scene(string sceneName)
		{
			name = sceneName;
		}

		public string name { get; private set; }
	}

	public static class SceneManager
	{
		static readonly List<Scene> sLoaded = new List<Scene> { new Scene("") };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			FramePump.AtEndOfFrame(() => Load(sceneName, mode, op));
			return op;
		}

		static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			Scene scene = new Scene(sceneName);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in GameObject.sAll.ToArray())
				{
					if (!go.mDestroyed && go.transform.parent == null && !go.mDontDestroyOnLoad)
					{
						Object.DestroyNow(go);
					}
				}
				sLoaded.Clear();
			}
			sLoaded.Add(scene);
			op.SetDone();
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, mode);
			}
		}
	}
}
