/*
 * A singleton that holds the camera UI panels render through; Start takes the Camera on its own
 * object, or logs an error and adds an orthographic one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParticleCamera : SingletonMonoBehaviour<UIParticleCamera, CreateOnRequest>
{
    protected override bool IsOrganizedInHeriarchy()
    {
        return false;
    }

	/// <summary>
	/// Null until Start has run.
	/// </summary>
	public Camera cam { get; private set; }

	void Start()
	{
		cam = GetComponent<Camera>();
        if (cam == null)
        {
            Debug.LogError("No Particle Camera created, creating one automatically but you likely want to create one manually in the start scene");
            cam = gameObject.AddComponent<Camera>();
            cam.orthographic = true;
        }
    }
}
