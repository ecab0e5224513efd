/*
 * Moves data between ISerializable objects and parsed JSON through two IStreamSerializer
 * implementations that an object's own Serialize method drives: Loader reads from a dictionary and
 * Saver fills a new one. Serialize and Deserialize are the entry points. Loader hands its mode to
 * every nested object it builds or reuses, so one call covers the whole tree. Read and Write
 * convert single values. The list methods all end in SerializePolymorphicList, which either merges
 * by id or rebuilds the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Copies ISerializable objects to and from parsed JSON: Dictionary&lt;string, object&gt; for objects, List&lt;object&gt;
/// for arrays, long, double, string, bool and null. An object names its keys once, in Serialize(IStreamSerializer),
/// and the same method both loads and saves. Keys absent from the data leave their fields untouched, so a partial
/// reply updates only what it carries.
/// kMerge loads into the nested objects already there; a list of ISerializeIdentifiable elements merges by "id"
/// (same id: into the existing element; new id: a new element appended; the rest stay), and an element that comes
/// with "deleted": true is removed and, if it is an IDeletable, told so through AfterDelete. Other lists are replaced.
/// kReplace builds every nested object and list afresh.
/// </summary>
public class JsonSerializable
{
	public enum ListMode
	{
		kReplace,
		kMerge
	}

	/// <summary>
	/// The ref parameters let one call assign the field when loading and read it when saving.
	/// </summary>
	public interface ISerializable
	{
		void Serialize(IStreamSerializer s);
	}

	/// <summary>
	/// MergeById matches this value against each incoming element's "id", converted to long.
	/// </summary>
	public interface ISerializeIdentifiable : ISerializable
	{
		long SerializationID { get; }
	}

	/// <summary>
	/// While loading, each Serialize method returns false only when the key is absent; Saver always
	/// returns true.
	/// </summary>
	public interface IStreamSerializer
	{
		bool isLoading { get; }
		bool isSaving { get; }
		bool HasKey(string key);
		object GetValue(string key);
		void SetValue(string key, object value);
		bool Serialize<T>(string key, ref T value);
		bool SerializeList<T>(string key, ref T list);
		bool SerializeArray<T>(string key, ref T[] array);
		bool SerializeDictionary<T>(string key, ref Dictionary<string, T> dict);
		bool SerializeInline<T>(string key, ref T value) where T : ISerializable;
		bool SerializePolymorphic<T>(string key, ref T value, Func<IDictionary<string, object>, T> factory);
		bool SerializePolymorphicList<T>(string key, ref List<T> list, Func<IDictionary<string, object>, T> factory);
	}

	public static Dictionary<string, object> Serialize(ISerializable obj)
	{
		Saver saver = new Saver();
		obj.Serialize(saver);
		return saver.data;
	}

	public static void Deserialize(ISerializable target, IDictionary<string, object> data, ListMode mode)
	{
		target.Serialize(new Loader(data, mode));
	}

	class Loader : IStreamSerializer
	{
		readonly IDictionary<string, object> data;
		readonly ListMode mode;

		public Loader(IDictionary<string, object> data, ListMode mode)
		{
			this.data = data;
			this.mode = mode;
		}

		public bool isLoading { get { return true; } }
		public bool isSaving { get { return false; } }

		public bool HasKey(string key)
		{
			return data.ContainsKey(key);
		}

		public object GetValue(string key)
		{
			object value;
			return data.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// While loading, SetValue has no effect.
		/// </summary>
		public void SetValue(string key, object value)
		{
		}

		/// <summary>
		/// A key that is present with a null value still returns true; Read then keeps the old
		/// value for a non-nullable value type and yields null otherwise.
		/// </summary>
		public bool Serialize<T>(string key, ref T value)
		{
			object raw;
			if (!data.TryGetValue(key, out raw))
			{
				return false;
			}
			value = (T)Read(typeof(T), raw, value);
			return true;
		}

		public bool SerializeInline<T>(string key, ref T value) where T : ISerializable
		{
			return Serialize(key, ref value);
		}

		/// <summary>
		/// In kMerge an existing value is loaded into as it is, so the factory runs only when there
		/// is nothing to reuse or in kReplace. A non-object value leaves value untouched but still
		/// reports the key present. A factory returning null sets value to null.
		/// </summary>
		public bool SerializePolymorphic<T>(string key, ref T value, Func<IDictionary<string, object>, T> factory)
		{
			object raw;
			if (!data.TryGetValue(key, out raw))
			{
				return false;
			}
			IDictionary<string, object> dict = raw as IDictionary<string, object>;
			if (dict != null)
			{
				T target = mode == ListMode.kMerge && value != null ? value : factory(dict);
				if (target != null)
				{
					Deserialize((ISerializable)target, dict, mode);
				}
				value = target;
			}
			return true;
		}

		/// <summary>T is the list's own type (List&lt;X&gt;), as callers name it.</summary>
		public bool SerializeList<T>(string key, ref T list)
		{
			// Reflection calls SerializePolymorphicList with the element type, so List<Item>
			// becomes Item. The null factory leaves element creation to Read. The ref argument
			// comes back through args[1].
			object[] args = { key, list, null };
			bool present = (bool)typeof(Loader).GetMethod("SerializePolymorphicList").MakeGenericMethod(typeof(T).GetGenericArguments()[0]).Invoke(this, args);
			list = (T)args[1];
			return present;
		}

		public bool SerializePolymorphicList<T>(string key, ref List<T> list, Func<IDictionary<string, object>, T> factory)
		{
			object raw;
			if (!data.TryGetValue(key, out raw))
			{
				return false;
			}
			// A value that is not an array leaves the list as it was but still counts as present.
			IList items = raw as IList;
			if (items != null)
			{
				if (list == null)
				{
					list = new List<T>();
				}
				// The check uses the declared element type, not each element, so a list whose
				// element type does not implement ISerializeIdentifiable is rebuilt even in
				// kMerge.
				if (mode == ListMode.kMerge && typeof(ISerializeIdentifiable).IsAssignableFrom(typeof(T)))
				{
					MergeById(list, items, factory);
				}
				else
				{
					// Elements that Create rejects are dropped, so the list can end up shorter
					// than the JSON array.
					list.Clear();
					foreach (object item in items)
					{
						T element;
						if (Create(item, factory, out element))
						{
							list.Add(element);
						}
					}
				}
			}
			return true;
		}

		public bool SerializeArray<T>(string key, ref T[] array)
		{
			// The list starts null, so arrays are always built afresh and the old array's elements
			// are never merged into.
			List<T> list = null;
			if (!SerializePolymorphicList(key, ref list, null))
			{
				return false;
			}
			// A null list means the value was not an array, so the array is left as it was.
			if (list != null)
			{
				array = list.ToArray();
			}
			return true;
		}

		public bool SerializeDictionary<T>(string key, ref Dictionary<string, T> dict)
		{
			object raw;
			if (!data.TryGetValue(key, out raw))
			{
				return false;
			}
			IDictionary<string, object> items = raw as IDictionary<string, object>;
			if (items != null)
			{
				if (dict == null)
				{
					dict = new Dictionary<string, T>();
				}
				// Dictionaries are cleared even in kMerge, and each value is read with default(T),
				// so nested objects are built new.
				dict.Clear();
				foreach (KeyValuePair<string, object> item in items)
				{
					dict[item.Key] = (T)Read(typeof(T), item.Value, default(T));
				}
			}
			return true;
		}

		/// <summary>
		/// With [id 1, id 2] and items [{"id":2,…}, {"id":3}, {"id":1,"deleted":true}], element 2
		/// is loaded in place, 3 is appended, and 1 is removed and gets AfterDelete; the result is
		/// [2, 3]. Non-object items are skipped, an item without an id is always appended, and a
		/// deletion of an unknown id is ignored.
		/// </summary>
		void MergeById<T>(List<T> list, IList items, Func<IDictionary<string, object>, T> factory)
		{
			foreach (object item in items)
			{
				IDictionary<string, object> dict = item as IDictionary<string, object>;
				if (dict == null)
				{
					continue;
				}
				object rawId;
				int index = -1;
				if (dict.TryGetValue("id", out rawId) && rawId != null)
				{
					long id = Convert.ToInt64(rawId, CultureInfo.InvariantCulture);
					// FindIndex returns the first match, so of two elements with the same id only
					// the earlier one is updated or removed.
					index = list.FindIndex(e => e != null && ((ISerializeIdentifiable)(object)e).SerializationID == id);
				}
				object deleted;
				if (dict.TryGetValue("deleted", out deleted) && deleted is bool && (bool)deleted)
				{
					if (index >= 0)
					{
						T old = list[index];
						list.RemoveAt(index);
						IDeletable deletable = old as IDeletable;
						if (deletable != null)
						{
							deletable.AfterDelete();
						}
					}
					continue;
				}
				if (index >= 0)
				{
					ISerializable existing = (ISerializable)list[index];
					Deserialize(existing, dict, mode);
					// Writing back matters for struct elements, because existing is a boxed copy
					// of the element.
					list[index] = (T)existing;
				}
				else
				{
					T element;
					if (Create(dict, factory, out element))
					{
						list.Add(element);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when the factory yields null, or when a non-null item reads as null, so
		/// callers skip that element. A JSON null without a factory is still added.
		/// </summary>
		bool Create<T>(object item, Func<IDictionary<string, object>, T> factory, out T element)
		{
			IDictionary<string, object> dict = item as IDictionary<string, object>;
			if (factory != null && dict != null)
			{
				element = factory(dict);
				if (element == null)
				{
					return false;
				}
				ISerializable target = (ISerializable)element;
				Deserialize(target, dict, mode);
				element = (T)target;
				return true;
			}
			element = (T)Read(typeof(T), item, default(T));
			return element != null || item == null;
		}

		/// <summary>Converts one parsed JSON value to the field's type; an ISerializable loads from a nested object.</summary>
		object Read(Type type, object raw, object existing)
		{
			Type underlying = Nullable.GetUnderlyingType(type);
			if (raw == null)
			{
				// For a nullable or reference type, a null in the JSON clears the field.
				return type.IsValueType && underlying == null ? existing : null;
			}
			if (underlying != null)
			{
				type = underlying;
			}
			if (typeof(ISerializable).IsAssignableFrom(type))
			{
				IDictionary<string, object> dict = raw as IDictionary<string, object>;
				if (dict == null)
				{
					return existing;
				}
				// kMerge loads into the object already there; kReplace builds a new one.
				object target = mode == ListMode.kMerge && existing != null ? existing : NewInstance(type);
				if (target == null)
				{
					// An interface or abstract type with nothing to load into keeps the existing
					// value.
					return existing;
				}
				Deserialize((ISerializable)target, dict, mode);
				return target;
			}
			if (type == typeof(string))
			{
				return raw as string ?? Convert.ToString(raw, CultureInfo.InvariantCulture);
			}
			if (type.IsEnum)
			{
				string name = raw as string;
				// A string matches member names ignoring case; a number such as 2 becomes the
				// member with that value.
				return name != null ? Enum.Parse(type, name, true) : Enum.ToObject(type, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
			}
			if (type == typeof(DateTime))
			{
				string text = raw as string;
				// Strings parse in round-trip form, which matches the "o" format Saver writes.
				// Numbers count seconds since the Unix epoch and come back as UTC.
				return text != null
					? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
					: DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(raw, CultureInfo.InvariantCulture)).UtcDateTime;
			}
			if (type == typeof(Vector2))
			{
				IDictionary<string, object> xy = raw as IDictionary<string, object>;
				// A dictionary that lacks "x" or "y" throws KeyNotFoundException.
				return xy == null ? existing : new Vector2(Convert.ToSingle(xy["x"], CultureInfo.InvariantCulture), Convert.ToSingle(xy["y"], CultureInfo.InvariantCulture));
			}
			if (type == typeof(object) || type.IsInstanceOfType(raw))
			{
				return raw;
			}
			// For example, a long 5 becomes an int field's 5, and a double 2.5 becomes 2, because
			// Convert rounds to even.
			return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
		}

		static object NewInstance(Type type)
		{
			// Non-public parameterless constructors are allowed too; a struct gets its default
			// value.
			return type.IsInterface || type.IsAbstract ? null : Activator.CreateInstance(type, true);
		}
	}

	class Saver : IStreamSerializer
	{
		public readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public bool isLoading { get { return false; } }
		public bool isSaving { get { return true; } }

		public bool HasKey(string key)
		{
			return data.ContainsKey(key);
		}

		public object GetValue(string key)
		{
			object value;
			return data.TryGetValue(key, out value) ? value : null;
		}

		public void SetValue(string key, object value)
		{
			data[key] = value;
		}

		public bool Serialize<T>(string key, ref T value)
		{
			data[key] = Write(value);
			return true;
		}

		public bool SerializeInline<T>(string key, ref T value) where T : ISerializable
		{
			return Serialize(key, ref value);
		}

		/// <summary>
		/// The factory is not used here, because the value's own Serialize writes its keys.
		/// </summary>
		public bool SerializePolymorphic<T>(string key, ref T value, Func<IDictionary<string, object>, T> factory)
		{
			return Serialize(key, ref value);
		}

		public bool SerializeList<T>(string key, ref T list)
		{
			return Serialize(key, ref list);
		}

		public bool SerializePolymorphicList<T>(string key, ref List<T> list, Func<IDictionary<string, object>, T> factory)
		{
			return Serialize(key, ref list);
		}

		public bool SerializeArray<T>(string key, ref T[] array)
		{
			return Serialize(key, ref array);
		}

		public bool SerializeDictionary<T>(string key, ref Dictionary<string, T> dict)
		{
			return Serialize(key, ref dict);
		}

		/// <summary>Turns a field's value into the parsed JSON shapes.</summary>
		static object Write(object value)
		{
			// The order of these checks matters. A string would otherwise match IEnumerable, and
			// enums and DateTime would match IConvertible.
			if (value == null || value is string || value is bool || value is long || value is double)
			{
				return value;
			}
			if (value is ISerializable)
			{
				return JsonSerializable.Serialize((ISerializable)value);
			}
			if (value is Enum)
			{
				// Enums save by name, which Read parses back.
				return value.ToString();
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			}
			if (value is Vector2)
			{
				Vector2 v = (Vector2)value;
				return new Dictionary<string, object> { { "x", (double)v.x }, { "y", (double)v.y } };
			}
			if (value is float || value is decimal)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			// This check comes before IEnumerable because dictionaries are enumerable too; keys
			// become strings.
			if (value is IDictionary)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					dict[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Write(entry.Value);
				}
				return dict;
			}
			if (value is IEnumerable)
			{
				List<object> list = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					list.Add(Write(item));
				}
				return list;
			}
			// Remaining convertible values, such as int or char, save as long, so int 7 becomes
			// 7L.
			if (value is IConvertible)
			{
				return Convert.ToInt64(value, CultureInfo.InvariantCulture);
			}
			return value;
		}
	}
}
