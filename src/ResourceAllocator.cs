using UnityEngine;

/// <summary>
/// Helpers for objects that own engine resources they make themselves.
/// </summary>
public static class ResourceAllocator
{
	/// <summary>
	/// Destroys a made resource; Destroy while playing, DestroyImmediate in the editor, and
	/// nothing for null.
	/// </summary>
	public static void SafeDestroy(Object i_rObject)
	{
		if (i_rObject == null)
		{
			return;
		}

		if (Application.isPlaying)
		{
			Object.Destroy(i_rObject);
		}
		else
		{
			Object.DestroyImmediate(i_rObject);
		}
	}

	/// <summary>
	/// A component that allocates its resources once and releases them once. A failed
	/// allocation releases whatever was made before it failed.
	/// </summary>
	public abstract class Component : MonoBehaviour
	{
		private bool m_bAllocated = false;

		protected abstract bool InternalAllocate();

		protected abstract void InternalDeallocate();

		public bool IsAllocated()
		{
			return m_bAllocated;
		}

		public bool Allocate()
		{
			if (m_bAllocated)
			{
				return true;
			}

			if (!InternalAllocate())
			{
				InternalDeallocate();
				return false;
			}

			m_bAllocated = true;
			return true;
		}

		public void Deallocate()
		{
			if (!m_bAllocated)
			{
				return;
			}

			m_bAllocated = false;
			InternalDeallocate();
		}
	}
}
