// Stand-in for the engine's meshes and renderers (Mesh, MeshFilter, Renderer and kinds, colliders, primitives): they keep their data and draw nothing.
using System;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	/// <summary>The array properties hand out copies, as the engine's do.</summary>
	public class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		int[] mTriangles = new int[0];
		Vector3[] mNormals = new Vector3[0];
		Vector4[] mTangents = new Vector4[0];
		Color[] mColors = new Color[0];
		Vector2[] mUv = new Vector2[0];
		Vector2[] mUv2 = new Vector2[0];

		public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); } }
		public int[] triangles { get { return Copy(mTriangles); } set { mTriangles = Copy(value); } }
		public Vector3[] normals { get { return Copy(mNormals); } set { mNormals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(mTangents); } set { mTangents = Copy(value); } }
		public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }
		public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(mUv2); } set { mUv2 = Copy(value); } }

		public void Optimize()
		{
		}

		public void RecalculateBounds()
		{
		}

		/// <summary>
		/// Unity fills the normals from the triangles. Here the normals keep whatever was last set,
		/// or stay empty if nothing was.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		public void UploadMeshData(bool markNoLogerReadable)
		{
		}

		static T[] Copy<T>(T[] array)
		{
			return array == null ? new T[0] : (T[])array.Clone();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>Makes an empty mesh when there is none.</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		bool mInstanced;

		public bool enabled { get; set; } = true;

		/// <summary>Nothing is drawn, so nothing is visible.</summary>
		public bool isVisible { get { return false; } }

		public Material sharedMaterial { get; set; }

		/// <summary>The first read makes this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!mInstanced && sharedMaterial != null)
				{
					Material instance = new Material(sharedMaterial);
					instance.name = sharedMaterial.name + " (Instance)";
					sharedMaterial = instance;
					mInstanced = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				mInstanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] mPositions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= mPositions.Length)
			{
				Array.Resize(ref mPositions, index + 1);
			}
			mPositions[index] = position;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MeshCollider : Collider
	{
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	/// <summary>No colliders are hit: nothing is simulated.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	/// <summary>Builds the object GameObject.CreatePrimitive returns.</summary>
	internal static class Primitives
	{
		internal static GameObject Create(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			Mesh mesh = new Mesh();
			mesh.name = type.ToString();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			// Unity's CreatePrimitive also gives Sphere a sphere collider, Capsule and Cylinder
			// capsule colliders and Cube a box collider, and it fills the mesh with the shape.
			// Here only Plane and Quad get a collider, and every mesh has no vertices.
			if (type == PrimitiveType.Plane || type == PrimitiveType.Quad)
			{
				go.AddComponent<MeshCollider>();
			}
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
