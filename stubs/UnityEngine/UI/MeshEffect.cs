// Stand-in for the UGUI mesh hooks: UIVertex, VertexHelper, BaseMeshEffect, IMaterialModifier; no mesh is built.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector2 uv1;
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<UIVertex> mVertices = new List<UIVertex>();

		/// <summary>
		/// Always 0 here since nothing adds vertices; Unity counts the built mesh.
		/// </summary>
		public int currentVertCount { get { return mVertices.Count; } }

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = mVertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			mVertices[i] = vertex;
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public interface IMaterialModifier
	{
		Material GetModifiedMaterial(Material baseMaterial);
	}
}
