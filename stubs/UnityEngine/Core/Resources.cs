// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets loaded from the Resources folder beside
// the game's assembly (src/Resources in the source tree). A missing asset is null, as in the engine. A `.prefab` file
// names the root's components, one type a line, and loads as a prefab GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			mBytes = Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes;
		}

		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public byte[] bytes { get { return mBytes; } }

		public override string ToString()
		{
			return text;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		/// <summary>The folder the assets are read from; the setting RESOURCES_PATH moves it.</summary>
		static string Root
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("RESOURCES_PATH");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!sLoaded.TryGetValue(path, out asset) || asset == null)
			{
				asset = Read(path);
				sLoaded[path] = asset;
			}
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static Object Read(string path)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path) && Path.GetExtension(file) == ".prefab")
				{
					return Prefab(Path.GetFileName(path), File.ReadAllLines(file));
				}
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(file));
					text.name = Path.GetFileName(path);
					return text;
				}
			}
			return null;
		}

		/// <summary>
		/// A root outside the scene holding the named components, each unset serialized object field given a blank
		/// placeholder, as an unwired prefab would hold; Instantiate copies it as it copies any object tree.
		/// </summary>
		static GameObject Prefab(string name, string[] componentTypes)
		{
			GameObject root = new GameObject(name);
			root.mIsPrefab = true;
			GameObject.sAll.Remove(root);
			foreach (string line in componentTypes)
			{
				if (line.Trim().Length > 0)
				{
					root.AddComponent(FindType(line.Trim()));
				}
			}
			foreach (Component c in root.GetComponents<Component>())
			{
				FillUnset(c, root);
			}
			return root;
		}

		static Type FindType(string fullName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(fullName);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// A null object field gets the root's own behaviour of its type if it has one (a button's Button), else a
		/// child of the root named after it (the child itself for a GameObject, else a component of the field's type
		/// on it, whose own unset fields are filled the same way, with the child as their root); a null serializable
		/// class is made and filled the same way; arrays and lists are left empty. Public and [SerializeField] fields
		/// only, as the engine serializes.
		/// </summary>
		static void FillUnset(object target, GameObject root)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(target) != null)
					{
						continue;
					}
					Type type = f.FieldType;
					if (typeof(Behaviour).IsAssignableFrom(type) && root.GetComponent(type) != null)
					{
						f.SetValue(target, root.GetComponent(type));
					}
					else if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
					{
						GameObject child = new GameObject(f.Name);
						child.transform.SetParent(root.transform, false);
						f.SetValue(target, type == typeof(GameObject) ? (object)child : child.AddComponent(type));
						if (type != typeof(GameObject))
						{
							FillUnset(f.GetValue(target), child);
						}
					}
					else if (type.IsArray)
					{
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					}
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(target, Activator.CreateInstance(type));
					}
					else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(type);
						f.SetValue(target, value);
						FillUnset(value, root);
					}
				}
			}
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.SetDone();
			return op;
		}
	}
}
