// Stand-in for UnityEngine.Object: the base of every engine object, with destruction, lookup and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	/// <summary>A field value that Instantiate replaces by a copy of its own making.</summary>
	internal interface IInstantiateCopy
	{
		object CopyForInstantiate();
	}

	public class Object
	{
		static int sNextId = 0;
		int mInstanceId = ++sNextId;
		internal bool mDestroyed;

		string mName;

		/// <summary>A component's name is its GameObject's, as in the engine.</summary>
		public string name
		{
			get { return this is Component && ((Component)this).mGameObject != null ? ((Component)this).mGameObject.name : mName; }
			set
			{
				if (this is Component && ((Component)this).mGameObject != null)
				{
					((Component)this).mGameObject.name = value;
				}
				else
				{
					mName = value;
				}
			}
		}
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return mInstanceId;
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return mInstanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
			{
				return false;
			}
			return this == o;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Destruction

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys at the end of the frame (or after t seconds), as the engine does.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			FramePump.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// The flag is ignored here, so both overloads destroy alike; Unity refuses to destroy
			// an asset unless allowDestroyingAssets is true.
			DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				go.DestroyGameObject();
			}
			else if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.gameObject.name + "'.");
					return;
				}
				c.gameObject.DestroyComponent(c);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				// This stub marks the topmost ancestor even when given a child, whereas Unity
				// applies DontDestroyOnLoad only to root GameObjects (or components on them) and
				// logs a warning for any other.
				go.transform.root.gameObject.mDontDestroyOnLoad = true;
			}
		}

		// Lookup

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindLive(type))
			{
				return o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in FindLive(typeof(T)))
			{
				found.Add((T)o);
			}
			return found.ToArray();
		}

		/// <summary>Returns an array of the given element type, so that callers may cast it to T[].</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>(FindLive(type));
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				typed.SetValue(found[i], i);
			}
			return (Object[])typed;
		}

		static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject)))
				{
					yield return go;
				}
				foreach (Component c in go.mComponents.ToArray())
				{
					if (!c.mDestroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		// Instantiate

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Copy(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Copy(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Copy(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Copy(original, null, false, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Copy(original, null, false, position, rotation);
		}

		public static Object Instantiate(Object original)
		{
			return Copy(original, null, false, null, null);
		}

		/// <summary>Copies an asset, or a GameObject's whole subtree, placing the copy before it wakes.</summary>
		static Object Copy(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (go == null && c == null)
			{
				Object asset = (Object)original.CloneMemberwise();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			GameObject source = go != null ? go : c.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = source.CloneTree(map);
			clone.name = source.name + "(Clone)";
			foreach (object copy in new List<object>(map.Values))
			{
				if (copy is Component)
				{
					RemapFields(copy, map);
				}
			}
			if (parent != null)
			{
				clone.transform.SetParentRaw(parent);
				if (worldPositionStays)
				{
					// With worldPositionStays only the world position and rotation are carried
					// over here; Unity also keeps the world scale by adjusting the local scale to
					// the new parent.
					clone.transform.position = source.transform.position;
					clone.transform.rotation = source.transform.rotation;
				}
			}
			if (position.HasValue)
			{
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			clone.ActivateTree(null);
			return go != null ? (Object)clone : (Object)map[c];
		}

		internal object CloneMemberwise()
		{
			Object copy = (Object)MemberwiseClone();
			copy.mInstanceId = ++sNextId;
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (!sFields.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsInitOnly || f.FieldType.IsArray || typeof(IInstantiateCopy).IsAssignableFrom(f.FieldType) || typeof(IList).IsAssignableFrom(f.FieldType))
						{
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				sFields[type] = fields;
			}
			return fields;
		}

		/// <summary>
		/// Points a copied component's references into the copied tree, and copies its lists, events and serializable
		/// classes.
		/// </summary>
		static void RemapFields(object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(target.GetType()))
			{
				if (f.DeclaringType.Namespace == "UnityEngine" && (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(Behaviour)))
				{
					continue;
				}
				object value = f.GetValue(target);
				object mapped = RemapValue(value, map);
				if (!ReferenceEquals(mapped, value))
				{
					f.SetValue(target, mapped);
				}
			}
		}

		static object RemapValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			if (value is IInstantiateCopy)
			{
				return ((IInstantiateCopy)value).CopyForInstantiate();
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(RemapValue(copy.GetValue(i), map), i);
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in source)
				{
					copy.Add(RemapValue(item, map));
				}
				return copy;
			}
			// A serializable class of the game's is serialized with the object by value, so the copy gets its own.
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(value is Delegate))
			{
				// The map gives fields that share one serializable instance one shared copy; Unity
				// serializes such a class inline per field, so the engine's clone holds separate
				// instances.
				if (!map.TryGetValue(value, out mapped))
				{
					mapped = map[value] = sMemberwiseClone.Invoke(value, null);
					RemapFields(mapped, map);
				}
				return mapped;
			}
			return value;
		}
	}
}
