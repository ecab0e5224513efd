using UnityEngine;
using System.Collections.Generic;
using Game;

namespace Map.Compass
{
	/// <summary>
	/// Points edge-of-screen markers at off-screen targets. Markers are recomputed only when the
	/// camera moves, the zoom changes, or a marker reports a new position.
	/// </summary>
	public class CompassController : MonoBehaviour, ICompassController
	{
		private Vector3 LastCameraPosition;
		private float LastPercentZoom;
		/// <summary>
		/// The ground is the horizontal plane y = 0. Both raycasts in this class assume the map
		/// surface lies there.
		/// </summary>
		private Plane SurfacePlane = new Plane(Vector3.up, 0f);
		private Ray CameraToSurfaceRay = new Ray();

		private List<ICompassMarker> Markers = new List<ICompassMarker>();

		public MapCamera Camera
		{
			get { return MapCamera.Instance; }
		}
		public Camera UICamera
		{
			get { return SingletonMonoBehaviour<UIParticleCamera, CreateOnRequest>.instance.cam; }
		}

		public void AddMarker(ICompassMarker marker)
		{
			Markers.Add(marker);
			marker.PositionChanged += InvalidateCompass;

			// Adding a marker turns ticking back on. RemoveMarker turns it off once the list is
			// empty.
			enabled = true;
		}

		public void RemoveMarker(ICompassMarker marker)
		{
			Markers.Remove(marker);
			marker.PositionChanged -= InvalidateCompass;

			//A little optimization, don't need to have this object ticking when there's no compass markers
			if (Markers.Count <= 0)
				enabled = false;
		}

		private void Start()
		{
			// Subscribed in Start and OnDestroy rather than OnEnable and OnDisable, so the handler
			// still receives the event that reactivates this object.
			GameController.GameStateChanged += OnGameStateChanged;
		}

		private void OnDestroy()
		{
			GameController.GameStateChanged -= OnGameStateChanged;
		}

		private void OnGameStateChanged(GameState newState)
		{
			// Outside the map state the whole object is inactive, which also stops LateUpdate.
			gameObject.SetActive(newState == GameState.MAP);
		}

		private void LateUpdate()
		{
			float percentZoom = Camera.percentZoom;

			//If camera is moving or zoom is changed, the compass should be updated
			if (Camera.worldCam.transform.position != LastCameraPosition || percentZoom != LastPercentZoom)
			{
				LastCameraPosition = Camera.worldCam.transform.position;
				LastPercentZoom    = Camera.percentZoom;

				//Note that this is a relatively (not completely) expensive operation, which is why we do the check above
				Vector3 cameraLookPoint = CalculateCameraLookPoint();

				for (int i=0; i<Markers.Count; i++)
				{
					UpdateMarkerPosition(Markers[i], cameraLookPoint);
				}
			}
		}

		private Vector3 CalculateCameraLookPoint()
		{
			Vector3 result = Vector3.zero;

			float t = 0f;
			CameraToSurfaceRay.origin     = Camera.transform.position;
			CameraToSurfaceRay.direction  = Camera.transform.forward;

			// If the forward ray never meets the plane, the look point stays at the origin.
			if (SurfacePlane.Raycast(CameraToSurfaceRay, out t))
				result = CameraToSurfaceRay.GetPoint(t);

			return result;
		}

		private void UpdateMarkerPosition(ICompassMarker marker, Vector3 cameraLookPoint)
		{
			//First, find where the target is relative to the camera

			Vector3 targetInViewport   = Camera.worldCam.WorldToViewportPoint(marker.TargetPosition);
			// Edges are inclusive, so a target exactly on the border counts as visible and its
			// marker is hidden.
			bool    targetVisible      = (targetInViewport.x >= 0f && targetInViewport.x <= 1f && targetInViewport.y >= 0f && targetInViewport.y <= 1f);

			if (!targetVisible)
			{
				//Clamp our target viewport position to the bottom of the viewport, with a padding offset (so it's not clipped partially out of view)
				//This will be our compass point's position
				Vector3 cameraSpaceTargetPoint = Camera.worldCam.transform.InverseTransformPoint(marker.TargetPosition);
				// Abs keeps the slice depth in front of the camera. The three corners then span
				// the viewport at the target's depth.
				float cameraSpaceOffset        = Mathf.Abs(cameraSpaceTargetPoint.z);
				Vector3 viewportBottomLeft     = Camera.worldCam.ViewportToWorldPoint(new Vector3(0f, 0f, cameraSpaceOffset));
				Vector3 viewportBottomRight    = Camera.worldCam.ViewportToWorldPoint(new Vector3(1f, 0f, cameraSpaceOffset));
				Vector3 viewportTopLeft        = Camera.worldCam.ViewportToWorldPoint(new Vector3(0f, 1f, cameraSpaceOffset));

				// Despite the names, viewportXAxis runs from the bottom edge to the top, and
				// viewportZAxis from the left edge to the right.
				Vector3 viewportXAxis          = viewportTopLeft - viewportBottomLeft;
				Vector3 viewportZAxis          = viewportBottomRight - viewportBottomLeft;

				//Note that just clamping the viewport does not give us a result that stays constant in screen space,
				//as the top and bottom of the viewport are different distances apart
				//and the camera is casting our results on an infinite surface at a non-90 degree angle.
				//For reference, the viewport is actually a trapezoid.
				//So, project points onto x/z axes of the viewport before clamping it.
				Vector3 targetXPoint           = Mathf.Max(0f, Vector3.Dot(marker.TargetPosition - viewportBottomLeft, viewportZAxis)) / viewportZAxis.sqrMagnitude * viewportZAxis;
				// Max(0, …) pins negative projections to the left or bottom edge. Dividing by
				// sqrMagnitude turns the dot product into a projection along the axis.
				Vector3 targetZPoint           = Mathf.Max(0f, Vector3.Dot(marker.TargetPosition - viewportBottomLeft, viewportXAxis)) / viewportXAxis.sqrMagnitude * viewportXAxis;

				//Clamp results on each axis and clamp the clamped value
				targetXPoint                   = Mathf.Clamp01(targetXPoint.magnitude/viewportZAxis.magnitude) * viewportZAxis;
				// A target 1.5 widths to the right gives a ratio of 1.5, clamped to 1, so the
				// point lands on the right edge.
				targetZPoint                   = Mathf.Clamp01(targetZPoint.magnitude/viewportXAxis.magnitude) * viewportXAxis;

				//This is where we're projecting our point to (viewport space, x/z ranges 0-1)
				//Finally we get our viewport clamped target point
				Vector3 clampedViewportPoint   = Camera.worldCam.WorldToViewportPoint(targetXPoint + targetZPoint + viewportBottomLeft);

				//Convert this point back to the 2D space used by our Compass
				Vector3 clampedCompassPoint    = UICamera.ViewportToWorldPoint(clampedViewportPoint);
				// z is zeroed so the marker stays on the UI plane.
				clampedCompassPoint.z          = 0f;

				//Provide the marker with this clamped screen space position
				//Also provide it a direction, to indicate whether the position is on the right, left, top, or bottom
				//of the viewport.  Can be discarded if not necessary.
				marker.UpdateMarker(clampedCompassPoint, marker.TargetPosition - ViewportToWorld(clampedViewportPoint));
				marker.Show();
			}
			else
			{
				marker.Hide();
			}
		}

		private Vector3 ViewportToWorld(Vector2 viewPortPoint)
		{
			//Casts a ray to the surface based on viewport position provided, intersects it with the plane
			//representing the ground surface, to calculate a location.

			Ray origin = Camera.worldCam.ViewportPointToRay(viewPortPoint);

			float t = 0f;
			SurfacePlane.Raycast(origin, out t);

			return origin.GetPoint(t);
		}

		private void InvalidateCompass()
		{
			// Unless the zoom happens to be exactly -999, the next LateUpdate sees a zoom change
			// and recomputes every marker.
			LastPercentZoom = -999f;
		}
	}
}
