// Stand-in for the engine's rendering state (Material, Shader, GL, Graphics, Light, RenderSettings, QualitySettings): values are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		OpenGL2 = 0,
		Direct3D9 = 1,
		Direct3D11 = 2,
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16,
		OpenGLCore = 17,
		Vulkan = 21
	}

	public enum OpaqueSortMode
	{
		Default = 0,
		FrontToBack = 1,
		NoDistanceSort = 2
	}
}

namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> sIds = new Dictionary<string, int>();
		static readonly Dictionary<int, object> sGlobals = new Dictionary<int, object>();

		/// <summary>The same Shader object for the same name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			// Unity returns null for a name that no shader has, while this stub makes and caches a
			// Shader for any name, so Find never returns null here.
			if (!sShaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				sShaders[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!sIds.TryGetValue(name, out id))
			{
				// Ids count up from 1 in the order names are first asked for, and a repeated name
				// keeps its first id.
				id = sIds.Count + 1;
				sIds[name] = id;
			}
			return id;
		}

		public static void SetGlobalFloat(string name, float value) { sGlobals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(int nameID, float value) { sGlobals[nameID] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { sGlobals[PropertyToID(name)] = value; }
		public static void SetGlobalVector(int nameID, Vector4 value) { sGlobals[nameID] = value; }
		public static void SetGlobalColor(string name, Color value) { sGlobals[PropertyToID(name)] = (Vector4)value; }
		public static void SetGlobalColor(int nameID, Color value) { sGlobals[nameID] = (Vector4)value; }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { sGlobals[PropertyToID(name)] = value; }
		public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { sGlobals[nameID] = value; }
		public static void SetGlobalTexture(string name, Texture value) { sGlobals[PropertyToID(name)] = value; }
	}

	/// <summary>Properties are kept by id: Get* return the last value set, or zero.</summary>
	public class Material : Object
	{
		Dictionary<int, float> mFloats = new Dictionary<int, float>();
		Dictionary<int, Vector4> mVectors = new Dictionary<int, Vector4>();
		Dictionary<int, Texture> mTextures = new Dictionary<int, Texture>();
		HashSet<string> mKeywords = new HashSet<string>();
		Material mTablesOwner;
		int mRenderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			mTablesOwner = this;
		}

		public Material(Material source)
		{
			mTablesOwner = this;
			if (source != null)
			{
				name = source.name;
				shader = source.shader;
				CopyPropertiesFromMaterial(source);
			}
		}

		public Shader shader { get; set; }
		/// <summary>
		/// Unity reports the shader's pass count; here it is always 1.
		/// </summary>
		public int passCount { get { return 1; } }

		/// <summary>-1 until set, meaning the shader's own queue (geometry, 2000).</summary>
		public int renderQueue
		{
			// When the queue is unset, Unity gives the shader's own queue, such as 3000 for a
			// transparent shader. Here an unset queue always reads 2000.
			get { return mRenderQueue < 0 ? 2000 : mRenderQueue; }
			set { mRenderQueue = value; }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool SetPass(int pass)
		{
			return true;
		}

		public void EnableKeyword(string keyword)
		{
			Own();
			mKeywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			Own();
			mKeywords.Remove(keyword);
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			mFloats = new Dictionary<int, float>(mat.mFloats);
			mVectors = new Dictionary<int, Vector4>(mat.mVectors);
			mTextures = new Dictionary<int, Texture>(mat.mTextures);
			mKeywords = new HashSet<string>(mat.mKeywords);
			mRenderQueue = mat.mRenderQueue;
			mTablesOwner = this;
		}

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { Own(); mFloats[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		/// <summary>
		/// Unity falls back to the shader's default for an unset property, while here any unset
		/// float, vector, color or texture reads as zero or null.
		/// </summary>
		public float GetFloat(int nameID) { float value; mFloats.TryGetValue(nameID, out value); return value; }

		public void SetColor(string name, Color value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { SetVector(nameID, value); }
		public Color GetColor(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return GetVector(nameID); }

		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { Own(); mVectors[nameID] = value; }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID) { Vector4 value; mVectors.TryGetValue(nameID, out value); return value; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { Own(); mTextures[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { Texture value; mTextures.TryGetValue(nameID, out value); return value; }

		/// <summary>A material copied by Instantiate shares its tables until it is written.</summary>
		void Own()
		{
			if (!ReferenceEquals(mTablesOwner, this))
			{
				CopyPropertiesFromMaterial(this);
			}
		}
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientSkyColor { get; set; }
		public static Color ambientEquatorColor { get; set; }
		public static Color ambientGroundColor { get; set; }
		public static float ambientIntensity { get; set; } = 1f;
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		public static float shadowDistance { get; set; } = 150f;
	}

	/// <summary>Immediate-mode drawing: every call does nothing.</summary>
	public static class GL
	{
		public const int QUADS = 7;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
		public static void Color(Color c) { }
		public static void LoadOrtho() { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void TexCoord(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Viewport(Rect pixelRect) { }
	}

	/// <summary>Blits and mesh submission do nothing; SetRenderTarget only makes the target active.</summary>
	public static class Graphics
	{
		/// <summary>
		/// Unity copies source into dest, through mat when one is given, while here dest keeps its
		/// old contents.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }

		public static void SetRenderTarget(RenderTexture rt)
		{
			RenderTexture.active = rt;
		}

		/// <summary>The game's engine build keeps meshes drawn every frame under an id until cleared.</summary>
		public static void DrawMeshPersistent(Mesh mesh, Material material, Matrix4x4 matrix, int submeshIndex, int layer, Camera camera, bool castShadows, bool receiveShadows, int id) { }
		public static void ClearPersistentMeshes(int id, Camera camera) { }
	}
}
