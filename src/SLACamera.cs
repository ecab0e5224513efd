/*
 * Keeps the sibling Camera registered with the SLARenderer in m_Renderer. Awake caches the Camera,
 * OnEnable registers it and OnDisable removes it.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("AlvaTra/Graphics/SLA Camera")]
[RequireComponent(typeof(Camera))]
public class SLACamera : MonoBehaviour
{
    [Header("The renderer for this camera")]
    public SLARenderer m_Renderer;

    private Camera m_Camera;
    /// <summary>
    /// This is the renderer the camera is actually registered with, and it can differ from
    /// m_Renderer until the next OnEnable.
    /// </summary>
    private SLARenderer m_InternalRender;

    private void Register()
    {
        // Skipping an unchanged renderer avoids registering twice, and a new renderer first has
        // the old one unregistered.
        if(this.m_Renderer != this.m_InternalRender)
        {
            this.Unregister();
            this.m_InternalRender = this.m_Renderer;
            if(this.m_InternalRender != null)
            {
                this.m_InternalRender.Register(this.m_Camera);
            }
        }
    }

    private void Unregister()
    {
        if(this.m_InternalRender != null)
        {
            this.m_InternalRender.Unregister(this.m_Camera);
            this.m_InternalRender = null;
        }
    }

    public void Awake()
    {
        // Initialize
        this.m_Camera = GetComponent<Camera>();
    }
    public void OnEnable()
    {
        // Register
        this.Register();
    }
    public void OnDisable()
    {
        // Unregister
        this.Unregister();
    }
}
