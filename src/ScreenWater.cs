using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Camera image effect that runs rain water over the screen. Intens scales the distortion; at
/// zero the frame passes through unchanged.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("AlvaTra/Screen Water")]
[RequireComponent(typeof(Camera))]
public class ScreenWater : PostEffectsBase {
    public Shader screenWaterShader;
    private Material mat;

    public float Intens = 0.0f;

    private static ShaderProperty intensProperty = new ShaderProperty("_Intens");

    public override bool CheckResources() {
        CheckSupport(false);
        mat = CheckShaderAndCreateMaterial(screenWaterShader, mat);

        if(!isSupported)
            ReportAutoDisable();
        return isSupported;
    }

    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        if(CheckResources()==false || mat == null || Intens <= 0.0f) {
            Graphics.Blit (source, destination);
            return;
        }

        intensProperty.SetFloat(mat, Intens);
        Graphics.Blit (source, destination, mat);
    }
}
