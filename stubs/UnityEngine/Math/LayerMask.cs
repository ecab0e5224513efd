// Stand-in for UnityEngine.LayerMask: a layer bit mask, and layer names with stable indices.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly object sync = new object();
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "TransparentFX", 1 },
			{ "Ignore Raycast", 2 },
			{ "Water", 4 },
			{ "UI", 5 },
		};
		static int s_NextLayer = 8;

		int m_Mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>
		/// The built-in layers keep the engine's indices; any other name gets the next free index from 8 up
		/// the first time it is asked for, and keeps it. Null or empty gives -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (sync)
			{
				int layer;
				if (!s_Layers.TryGetValue(layerName, out layer))
				{
					layer = s_NextLayer++;
					s_Layers.Add(layerName, layer);
				}
				return layer;
			}
		}
	}
}
