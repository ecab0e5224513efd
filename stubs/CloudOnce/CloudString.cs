// Stand-in for CloudOnce's CloudString: a string kept under its key in PlayerPrefs, with no cloud behind it.
using UnityEngine;

namespace Trollpants.CloudOnce.CloudPrefs
{
	public class CloudString
	{
		readonly string mKey;
		string mValue;

		/// <summary>Reads the stored value once; the persistence type only matters when a cloud copy differs, and there is none.</summary>
		public CloudString(string key, PersistenceType persistenceType)
		{
			mKey = key;
			mValue = PlayerPrefs.GetString(key, "");
		}

		/// <summary>The value this object holds; setting it also stores it under the key.</summary>
		public string Value
		{
			get { return mValue; }
			set
			{
				mValue = value;
				PlayerPrefs.SetString(mKey, value);
			}
		}
	}
}
