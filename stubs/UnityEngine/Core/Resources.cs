// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets loaded from the Resources folder beside
// the game's assembly (src/Resources in the source tree). A missing asset is null, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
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
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(file));
					text.name = Path.GetFileName(path);
					return text;
				}
			}
			return null;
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
