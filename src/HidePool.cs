using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one pool of instances per prefab, as children of this object. A recycled instance is
/// deactivated and parked here until Spawn hands it out again; instances are never destroyed.
/// </summary>
public class HidePool : SingletonMonoBehaviour<HidePool, CreateOnRequest>
{
	/// <summary>
	/// The free (recycled or preallocated) instances of one prefab.
	/// </summary>
	public class Pool
	{
		public GameObject prefab;
		public LinkedList<HidePoolObject> free = new LinkedList<HidePoolObject>();
	}

	private Dictionary<GameObject, Pool> Pools = new Dictionary<GameObject, Pool>();

	/// <summary>
	/// Returns an active instance of prefab: a free one if there is one, otherwise a new one.
	/// </summary>
	public GameObject Spawn(GameObject prefab)
	{
		Pool pool = GetPool(prefab);
		LinkedListNode<HidePoolObject> node = pool.free.First;
		GameObject spawned;
		if (node != null)
		{
			pool.free.RemoveFirst();
			spawned = node.Value.gameObject;
		}
		else
		{
			spawned = Create(pool);
		}
		spawned.SetActive(true);
		return spawned;
	}

	/// <summary>
	/// Deactivates the object and parents it under the pool. Objects that came from Spawn or
	/// Preallocate become free for their prefab again.
	/// </summary>
	public void Recycle(GameObject instance)
	{
		instance.SetActive(false);
		instance.transform.SetParent(transform);

		HidePoolObject poolObject = instance.GetComponent<HidePoolObject>();
		if (poolObject != null && poolObject.owner != null)
		{
			poolObject.owner.free.AddLast(poolObject.pool);
		}
	}

	/// <summary>
	/// Adds count new, inactive instances of prefab to its pool.
	/// </summary>
	public void Preallocate(GameObject prefab, int count)
	{
		Pool pool = GetPool(prefab);
		for (int i = 0; i < count; i++)
		{
			GameObject instance = Create(pool);
			instance.SetActive(false);
			pool.free.AddLast(instance.GetComponent<HidePoolObject>().pool);
		}
	}

	private Pool GetPool(GameObject prefab)
	{
		Pool pool;
		if (!Pools.TryGetValue(prefab, out pool))
		{
			pool = new Pool();
			pool.prefab = prefab;
			Pools.Add(prefab, pool);
		}
		return pool;
	}

	private GameObject Create(Pool pool)
	{
		GameObject instance = Instantiate(pool.prefab, transform);
		HidePoolObject poolObject = instance.GetComponent<HidePoolObject>();
		if (poolObject == null)
		{
			poolObject = instance.AddComponent<HidePoolObject>();
		}
		poolObject.owner = pool;
		poolObject.pool = new LinkedListNode<HidePoolObject>(poolObject);
		return instance;
	}
}
