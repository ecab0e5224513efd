/*
 * Pools instances by prefab and reuses them by toggling their active state instead of destroying
 * them. Spawn hands back the first inactive instance of a prefab, or instantiates a new one and
 * adds it to that prefab's list, creating the list on first use. Recycle only deactivates, and the
 * parent and generic helpers build on Spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisablePool : SingletonMonoBehaviour<DisablePool, CreateOnRequest>
{
	private Dictionary<GameObject, List<GameObject>> Pools = new Dictionary<GameObject, List<GameObject>>();

	public GameObject Spawn(GameObject prefab)
	{
		List<GameObject> prefabPool;
		if (Pools.TryGetValue(prefab, out prefabPool))
		{
			for (int i=0; i<prefabPool.Count; i++)
			{
				// Any inactive instance counts as free, including one deactivated outside Recycle.
				if (!prefabPool[i].activeSelf)
				{
					prefabPool[i].gameObject.SetActive(true);
					return prefabPool[i];
				}
			}

			GameObject newSpawned = Instantiate(prefab);
			prefabPool.Add(newSpawned);
			return newSpawned;
		}

		//Haven't seen this prefab before, add it to the dictionary
		prefabPool = new List<GameObject>();
		GameObject newObject = Instantiate(prefab);
		prefabPool.Add(newObject);
		Pools.Add(prefab, prefabPool);
		return newObject;
	}

	public GameObject SpawnOnParent(GameObject prefab, Transform parent)
	{
		GameObject result = Spawn(prefab);
		// Passing false keeps the prefab's local position, rotation and scale under the new
		// parent.
		result.transform.SetParent(parent, false);
		return result;
	}

	public T Spawn<T>(T prefab) where T : MonoBehaviour
	{
		return Spawn(prefab.gameObject).GetComponent<T>();
	}

	public T SpawnOnParent<T>(T prefab, Transform parent) where T : MonoBehaviour
	{
		return SpawnOnParent(prefab.gameObject, parent).GetComponent<T>();
	}

	public void RecycleAllChildren(Transform t)
	{
		if (t != null)
		{
			t.SetActiveAllChildren(false);
		}
	}

	public void Recycle(GameObject instance)
	{
		instance.SetActive(false);
	}
}
