/*
 * Extension helpers for the JsonSerializable stream: a deep copy made by a
 * serialize-then-deserialize round trip, plus two enum helpers. Each enum helper checks isLoading
 * or isSaving to choose a direction. SerializeEnum stores the enum's name as a string and reads
 * back either a name or a raw number. SerializeBitfield passes the value through the int
 * serializer, so flag combinations survive.
 */
using System;
using UnityEngine;

public static class ISerializableExtension
{
	public static T Copy<T>(this T from) where T : JsonSerializable.ISerializable, new()
	{
		// default(T) is non-null only for value types, so a struct uses its default value and a
		// reference type gets a fresh new T().
		T to = default(T) != null ? default(T) : new T();
		// The copy holds only what Serialize writes out from the source.
		JsonSerializable.Deserialize(to, JsonSerializable.Serialize(from), JsonSerializable.ListMode.kReplace);
		return to;
	}

	/////////////////////////////////////////////////
	// Enum 타입
	/////////////////////////////////////////////////
	// generics 때문에 bool를 return 하게 변경함	//
	/////////////////////////////////////////////////
	public static bool SerializeEnum<T>(this JsonSerializable.IStreamSerializer s, string key, ref T value)
	{
		if (s.isLoading == true)
		{
			if (s.HasKey(key) == true)
			{
				object obj = s.GetValue(key);

				if (obj == null)
				{
					return false;
				}

				string str = obj as string;

				if (str != null)
				{
					try
					{
						// The third argument makes parsing ignore case; if parsing fails, the
						// error is logged and value stays unchanged.
						value = (T)Enum.Parse(typeof(T), str, true);
						return true;
					}
					catch (Exception e)
					{
						UnityEngine.Debug.LogError("Could not parse enum : " + key + " " + str + "\n" + e.Message);
					}
				}
				else
				{
					// A non-string value, such as a number, is converted by its numeric value, and
					// this branch then falls through to the final return false.
					value = (T)Enum.ToObject(typeof(T), obj);
				}
			}
		}
		else if (s.isSaving == true)
		{
			// A defined value like Red is written as "Red".
			s.SetValue(key, value.ToString());
			return true;
		}

		// This is reached for a missing key, a null value, a failed parse, or neither mode.
		return false;
	}

	/////////////////////////////////////////////////
	// Bitfield Enum 타입
	/////////////////////////////////////////////////
	// generics 때문에 bool를 return 하게 변경함	//
	/////////////////////////////////////////////////
	public static bool SerializeBitfield<T>(this JsonSerializable.IStreamSerializer s, string key, ref T value)
	{
		// For flags A=1 and C=4, the combination A|C becomes 5.
		int num = Convert.ToInt32(value);
		bool ret = s.Serialize(key, ref num);

		if (ret == true && s.isLoading == true)
		{
			// The value changes only after a successful load.
			value = (T)Enum.ToObject(typeof(T), num);
		}

		return ret;
	}
}
