// Stand-in for UnityEngine.Camera: holds its settings, draws nothing, and projects between world and viewport for real.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1,
		DeferredLighting = 2,
		DeferredShading = 3
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		float mAspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public DepthTextureMode depthTextureMode { get; set; }
		public Rendering.OpaqueSortMode opaqueSortMode { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public bool hdr { get; set; }
		public bool useOcclusionCulling { get; set; } = true;

		/// <summary>The first enabled camera on an active object.</summary>
		public static Camera main
		{
			get
			{
				// Unity also requires the MainCamera tag and gives null when no enabled camera
				// carries it. Here the tag is ignored, so any enabled camera can be returned: the
				// first in whatever order FindObjectsOfType yields.
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera.isActiveAndEnabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		/// <summary>Width over height of the pixel rect unless a value was set.</summary>
		public float aspect
		{
			get
			{
				if (mAspect > 0f)
				{
					return mAspect;
				}
				Rect pixels = pixelRect;
				return pixels.height > 0f ? pixels.width / pixels.height : 1f;
			}
			set { mAspect = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
			set
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		/// <summary>
		/// Unity renders the camera into its target texture or onto the screen here, while this
		/// stub leaves the targetTexture contents as they were.
		/// </summary>
		public void Render()
		{
		}

		public void RenderWithShader(Shader shader, string replacementTag)
		{
		}

		/// <summary>x and y are the viewport position, z the distance in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * ViewportToLocal(position.x, position.y, position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfWidth;
			float halfHeight;
			if (orthographic)
			{
				halfHeight = orthographicSize;
				halfWidth = halfHeight * aspect;
			}
			else
			{
				halfHeight = local.z * HalfFovTan();
				halfWidth = halfHeight * aspect;
			}
			return new Vector3((local.x / halfWidth + 1f) * 0.5f, (local.y / halfHeight + 1f) * 0.5f, local.z);
		}

		/// <summary>A ray from the near plane through the viewport point; z is ignored.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		Vector3 ViewportToLocal(float x, float y, float depth)
		{
			float halfHeight = orthographic ? orthographicSize : depth * HalfFovTan();
			float halfWidth = halfHeight * aspect;
			return new Vector3((x * 2f - 1f) * halfWidth, (y * 2f - 1f) * halfHeight, depth);
		}

		float HalfFovTan()
		{
			return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
		}
	}
}
