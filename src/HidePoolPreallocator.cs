/*
 * Asset listing prefab and count pairs; Allocate preallocates each valid pair in the HidePool and
 * logs a warning for any pair with no prefab or a count below one.
 */
using UnityEngine;

public class HidePoolPreallocator : ScriptableObject
{
	[System.Serializable]
	public class Entry
	{
		public GameObject prefab;
		public int count;
	}

	public Entry[] entries;

	public void Allocate()
	{
		if (entries != null)
		{
			for (int i = 0; i < entries.Length; i++)
			{
				Entry entry = entries[i];
				if (entry.prefab != null && entry.count > 0)
				{
					SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Preallocate(entry.prefab, entry.count);
				}
				else
				{
					Debug.LogWarning("Prespawn entry invalid : " + entry.count);
				}
			}
		}
	}
}
