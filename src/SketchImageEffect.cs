/*
 * Applies a sketch-style post-process to the camera image with one material built from
 * edgeDetectShader. Each frame, OnRenderImage calls CheckResources to look up the camera, build or
 * reuse the material and cache the MapCamera. It then pushes the inspector values, the MapCamera
 * zoom and the shadow distances into the material before one blit.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[AddComponentMenu("AlvaTra/Sketch Image Effect")]
[RequireComponent(typeof(Camera))]
public class SketchImageEffect : PostEffectsBase {
    public Shader edgeDetectShader;
    public Texture2D strokeTex;
    private Material mat;
    private MapCamera mapCamera;
    private Camera m_SceneCamera;

	[Range(0.0f, 1.0f)]
    public float crossFade = 1.0f;

    [Header("Edge Detect")]
    public float lumThreshold = 0.2f;
    public float sampleDist = 1.0f;

    [Header("Shadow")]
    [Range(0.0f, 1.0f)]
    public float saturation = 1.0f;
    public float strength = 0.8f;
    public float contrast = 80.0f;

    [Header("Transition")]
    public float strokeScale = 3.0f;
    public float strokeStrength = 0.1f;
    public float dabStrength = 0.1f;
    public float edgeStrength = 5.0f;
    public float fadeContrast = 50.0f;

    /// <summary>
    /// CheckSupport(true) sets isSupported, and the true argument asks for depth support. The
    /// MapCamera lookup runs only while the cached reference is null. If that lookup fails, the
    /// component disables itself and logs an error.
    /// </summary>
    public override bool CheckResources() {
        CheckSupport(true);
        m_SceneCamera = GetComponent<Camera>();
        if(m_SceneCamera == null) {
            return false;
        }

        mat = CheckShaderAndCreateMaterial(edgeDetectShader, mat);
        if(mapCamera == null) {
            mapCamera = GetComponent<MapCamera>();
            if(mapCamera == null) {
                Debug.LogError("Missing MapCamera on Sketch Post Proc");
                this.enabled = false;
            }
        }

        if(!isSupported)
            ReportAutoDisable();
        return isSupported;
    }

    [ImageEffectOpaque]
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        // When resources are not ready, the frame is copied through unchanged so the camera still
        // shows an image.
        if(CheckResources()==false) {
            Graphics.Blit (source, destination);
            return;
        }

        mat.SetFloat("_SampleDistance", sampleDist);
        mat.SetFloat("_Threshold", lumThreshold);
        mat.SetFloat("_Saturation", saturation);
        mat.SetFloat("_Strength", strength);
        mat.SetFloat("_Contrast", contrast);        
        mat.SetFloat("_CrossFade", crossFade);
        mat.SetTexture("_Stroke", strokeTex);
        mat.SetFloat("_StrokeScale", strokeScale);
        mat.SetFloat("_StrokeStrength", strokeStrength);
        mat.SetFloat("_DabStrength", dabStrength);
        mat.SetFloat("_EdgeStrength", edgeStrength);
        mat.SetFloat("_FadeContrast", fadeContrast);
        // _CamBlend tracks the map camera's zoom percentage, so the shader's blend changes as the
        // view zooms.
        mat.SetFloat("_CamBlend", mapCamera.percentZoom);

        float fShadowCascade1 = QualitySettings.shadowDistance;
        float fMaxShadowDistance = m_SceneCamera.farClipPlane;

        // x carries the camera's far clip distance and y the quality setting's shadow distance; z
        // and w are unused zeros.
        mat.SetVector( "c_ShadowParams", new Vector4(fMaxShadowDistance, fShadowCascade1, 0,0) );

        // Pass 0 is used only when crossFade is exactly 1.0; any other value, such as 0.99,
        // selects pass 1.
        Graphics.Blit (source, destination, mat, (crossFade==1.0f)?0:1);
    }
}
