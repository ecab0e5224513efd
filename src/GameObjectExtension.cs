using UnityEngine;

public static class GameObjectExtension
{
	/// <summary>
	/// Returns the T already on the object, or adds one when there is none.
	/// </summary>
	public static T FindOrCreate<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		if (component == null)
		{
			component = gameObject.AddComponent<T>();
		}
		return component;
	}

	/// <summary>
	/// Returns the T already on the component's object, or adds one when there is none.
	/// </summary>
	public static T FindOrCreate<T>(this Component component) where T : Component
	{
		return component.gameObject.FindOrCreate<T>();
	}
}
