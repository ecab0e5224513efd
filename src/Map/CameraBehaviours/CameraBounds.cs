/*
 * Clamps a camera position to a rectangle on the surface that scales with the camera's aspect
 * ratio. The rectangle's corners are multiplied by aspect / (9/16) and recomputed whenever the
 * camera's aspect changes. Vector2 y components are applied to world z, and the position's y is
 * left alone.
 */
using UnityEngine;

namespace Map.CameraBehaviours
{
  public class CameraBounds
  {
    private Vector2 surfaceMinPos = new Vector2(35f, 34f);
    private Vector2 surfaceMaxPos = new Vector2(5085f, 10090f);
    private Vector2 surfaceMin = new Vector2(0f, 0f); //brings it in from the numbers above.
		private Vector2 surfaceMax = new Vector2(0f, 0f); //brings it in from the numbers above.

    private float LastAspect { get; set; }

    private Camera AspectCamera { get; set; }
    
    public CameraBounds(Camera camera)
    {
      this.AspectCamera = camera;
    }

		public CameraBounds(Camera camera, Vector2 surfacePositionMin, Vector2 surfacePositionMax)
		{
			this.AspectCamera = camera;
			this.surfaceMinPos = surfacePositionMin;
			this.surfaceMaxPos = surfacePositionMax;
		}

    public Vector3 ClampPosition(Vector3 positionToClamp)
    {
	    // LastAspect starts at 0, so the first call with a nonzero aspect computes the bounds.
	    // Later calls recompute them only after the aspect changes.
	    if(AspectCamera.aspect != LastAspect) CalculateSurfaceOffset();
			
      var result = positionToClamp;
      result.x = Mathf.Clamp(result.x, this.surfaceMin.x, this.surfaceMax.x);
      result.z = Mathf.Clamp(result.z, this.surfaceMin.y, this.surfaceMax.y);
      return result;
    }

    public void CalculateSurfaceOffset()
    {
      this.LastAspect = AspectCamera.aspect;

	    Vector4 allBounds = new Vector4(surfaceMinPos.x, surfaceMinPos.y, surfaceMaxPos.x, surfaceMaxPos.y);
	    // At aspect 9/16 the factor is 1 and the bounds stay (35,34) to (5085,10090). At aspect
	    // 1.125 the factor is 2, giving (70,68) to (10170,20180).
	    Vector4 aspectOffset = allBounds * LastAspect/(9f/16f);

			this.surfaceMin.x = aspectOffset.x;
	    this.surfaceMin.y = aspectOffset.y;
	    this.surfaceMax.x = aspectOffset.z;
	    this.surfaceMax.y = aspectOffset.w;
    }
  }
}
