// Stand-in for a CloudOnce storage provider: the local PlayerPrefs file is the only copy.
using UnityEngine;

namespace Trollpants.CloudOnce.Internal.Providers
{
	public class LocalCloudStorage : ICloudStorageProvider
	{
		/// <summary>Writes the PlayerPrefs file.</summary>
		public void Save()
		{
			PlayerPrefs.Save();
		}

		/// <summary>Nothing to fetch: the values already are the local ones.</summary>
		public void Load()
		{
		}
	}
}
