using UnityEngine;

/// <summary>
/// Implements shadow rendering from a light source
/// </summary>
[RequireComponent( typeof( Light ) )]
[AddComponentMenu("AlvaTra/Graphics/Planar Shadow Light")]
[ExecuteInEditMode]
public class PlanarShadowLight : PlanarShadowCommon
{
	/**
	 * Camera that determines frustum and therefore shadow bounds
	 */
	[Header( "The camera to use for shadow bounds" )]
	public Camera	_ShadowCamera	= null;

	/**
	 * @brief	Gets the camera to use for determining shadow volume
	 * @return	The camera
	 */
	protected sealed override Camera GetCamera()
	{
		Camera camera;

		if( _ShadowCamera != null )
		{
			camera = _ShadowCamera;
		}
		else
		{
			camera = Camera.main;
		}

		if( camera == null )
		{
			return null;
		}

		// Rejects a camera that carries its own active planar shadow component, so that camera is
		// not driven by two components at once.
		var preComp = camera.GetComponent<PlanarShadowCommon>();
		if( preComp != null && preComp.isActiveAndEnabled )
		{
			Debug.LogError( "Existing planar shadow component exists on camera!" );
			return null;
		}

		return camera;
	}

	/**
	 * @brief	Get the light to cast shadows
	 * @return	The light
	 */
	protected sealed override Light GetLight()
	{
		return GetComponent<Light>();
	}

	/**
	 * @brief	Called at the end of a frame
	 */
	void LateUpdate()
	{
		// Do planar shadow render
		Render();
	}
}
