using UnityEngine;

public static class TransformExtension
{
	/// <summary>
	/// Destroys every child. Destroy takes effect at the end of the frame, so childCount only
	/// drops then.
	/// </summary>
	public static void ClearChildren(this Transform transform)
	{
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			Object.Destroy(transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Local position zero, rotation identity and scale one, as placed fresh under its parent.
	/// </summary>
	public static void Reset(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Puts the object and everything below it on the given layer.
	/// </summary>
	public static void SetLayerRecursive(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).SetLayerRecursive(layer);
		}
	}

	/// <summary>
	/// Activates or deactivates the direct children; the transform's own object is left alone.
	/// </summary>
	public static void SetActiveAllChildren(this Transform transform, bool active)
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}
}
