/*
 * Reads a Timestamp stored as a float offset; a present but null key yields the default Timestamp.
 * Saving is not handled and returns false.
 */
using System;

public static class JsonSerializableExtensions
{
	public static bool SerializeTimestamp(this JsonSerializable.IStreamSerializer s, string key, ref Timestamp target)
	{
		if (s.isLoading == true)
		{
			if (s.HasKey(key) == true)
			{
				object obj = s.GetValue(key);
				target = obj == null ? default(Timestamp) : Timestamp.FromOffset(Convert.ToSingle(obj));
				return true;
			}
		}

		return false;
	}
}
