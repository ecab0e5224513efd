using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The renderer SLA cameras link to. Each camera registers itself when enabled and unregisters
/// when disabled, so the renderer holds exactly the cameras currently drawing with it.
/// </summary>
[AddComponentMenu("AlvaTra/Graphics/SLA Renderer")]
public class SLARenderer : MonoBehaviour
{
	private List<Camera> m_Cameras = new List<Camera>();

	public void Register(Camera i_rCamera)
	{
		if (!m_Cameras.Contains(i_rCamera))
		{
			m_Cameras.Add(i_rCamera);
		}
	}

	public void Unregister(Camera i_rCamera)
	{
		m_Cameras.Remove(i_rCamera);
	}
}
