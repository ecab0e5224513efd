/*
 * Drives a fill effect on an Image by giving it a private copy of its material, then writing a
 * remapped fill value into a named shader float; colors can be set on the same copy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIMaterialFill : MonoBehaviour
{
    Image myImage;
    Renderer myRenderer;

    Material myMat;

    [Range(0.0f, 1.00f)]
    public float fillAmount = 0.0f;

    public string materialFillProperty = "_SecondaryShapeFill";

    [Header("Set this Vector2 based on your Threshold so 0-1 lines up.")]
    public Vector2 normalizedRangeValues = new Vector2(0, 1.0f);

    private void TryCache()
    {
        if (myImage == null)
        {
            myImage = GetComponent<Image>();
        }

        // instance material once
        if (myMat == null)
        {
            // Copying on first use means later SetFloat and SetColor calls change only this Image
            // and not the shared material asset.
            myMat = new Material(myImage.material);  	
        }

        myImage.material = myMat;
    }

    public void SetFill(float amount)
    {
        TryCache();

        fillAmount = amount;

        myMat.SetFloat(materialFillProperty, normalizeFillAmount(fillAmount, normalizedRangeValues));
    }

    public void SetColor(string property, Color newColor)
    {
        TryCache();
        myMat.SetColor(property, newColor);
    }

    public float normalizeFillAmount(float amount, Vector2 range)
    {
        // Maps 0–1 onto the range, e.g. range (0.2, 0.8) with amount 0.25 gives 0.2 + 0.25 × 0.6 =
        // 0.35; Mathf.Lerp clamps amount to 0–1 first.
        return Mathf.Lerp(range.x, range.y, amount);
    }

}
