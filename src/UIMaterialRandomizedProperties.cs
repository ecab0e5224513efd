/*
 * Gives an Image randomized shader values as a UGUI material modifier: each GetModifiedMaterial
 * call destroys the previous copy, clones the incoming base material and writes a fresh random
 * value into every named color, float and vector property. The ranges come from three serialized
 * arrays, and each entry pairs a shader property name with two bounds. The copy held at the time
 * is destroyed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIMaterialRandomizedProperties : MonoBehaviour, IMaterialModifier
{
    Image myImage;
    Material modifiedMat;

    [Header("Randomized Property Arrays")]
    public ColorProperty[] colorProperties;
    public FloatProperty[] floatProperties;
    public VectorProperty[] vectorProperties;

    private void TryCache()
    {
        if (myImage == null)
        {
            myImage = GetComponent<Image>();
        }
    }

    public void SetColors(Material mat)
    {
        for(int i = 0; i < colorProperties.Length; i++)
        {
            ColorProperty currentProp = colorProperties[i];

            // Entries with an empty property name are skipped rather than passed to the material.
            if (currentProp.shaderProperty != string.Empty)
            {
                mat.SetColor(currentProp.shaderProperty, currentProp.GetRandomColor());
            }
        }
    }

    public void SetFloats(Material mat)
    {
        for (int i = 0; i < floatProperties.Length; i++)
        {
            FloatProperty currentProp = floatProperties[i];

            if (currentProp.shaderProperty != string.Empty)
            {
                mat.SetFloat(currentProp.shaderProperty, currentProp.GetRandomFloat());
            }
        }
    }

    public void SetVectors(Material mat)
    {
        for (int i = 0; i < vectorProperties.Length; i++)
        {
            VectorProperty currentProp = vectorProperties[i];

            if (currentProp.shaderProperty != string.Empty)
            {
                mat.SetVector(currentProp.shaderProperty, currentProp.GetRandomVector());
            }
        }
    }

    public void OnEnable()
    {
    }

    private void OnDestroy()
    {
        ReleaseModifiedMaterial();
    }

    private void ReleaseModifiedMaterial()
    {
        // Clearing the field afterwards means no reference to the destroyed copy is kept.
        ResourceAllocator.SafeDestroy(modifiedMat);
        modifiedMat = null;
    }

    public void Randomize(Material mat)
    {
        TryCache();

        SetColors(mat);
        SetFloats(mat);
        SetVectors(mat);
    }

    // IMaterialModifier
    public Material GetModifiedMaterial(Material baseMaterial)
    {
        // A new copy is made on every call, so the previous one is destroyed first and this
        // component holds at most one copy at a time.
        ReleaseModifiedMaterial();
        // Cloning keeps the random writes off the base material, which other graphics may share.
        modifiedMat = new Material(baseMaterial);
        Randomize(modifiedMat);

        return modifiedMat;
    }

    [System.Serializable]
    public class ColorProperty
    {
        public string shaderProperty;

        [Space(10)]
        public Color ColorOne;
        public Color ColorTwo;

        public Color GetRandomColor()
        {
            // Each channel is drawn on its own, so the result need not lie between the two colors
            // on a straight line: ColorOne (0,0,0,1) and ColorTwo (1,1,1,1) can give (0.9, 0.1,
            // 0.4, 1).
            float r = Random.Range(ColorOne.r, ColorTwo.r);
            float g = Random.Range(ColorOne.g, ColorTwo.g);
            float b = Random.Range(ColorOne.b, ColorTwo.b);
            float a = Random.Range(ColorOne.a, ColorTwo.a);

            return new Color(r, g, b, a);
        }
    }

    [System.Serializable]
    public class FloatProperty
    {
        public string shaderProperty;

        [Space(10)]
        public Vector2 FloatMinMax;

        public float GetRandomFloat()
        {
            // x is the lower bound and y the upper; with (0.5, 2) each call yields a value between
            // 0.5 and 2.
            return Random.Range(FloatMinMax.x, FloatMinMax.y);
        }
    }

    [System.Serializable]
    public class VectorProperty
    {
        public string shaderProperty;

        [Space(10)]
        public Vector4 VectorOne;
        public Vector4 VectorTwo;

        public Vector4 GetRandomVector()
        {
            // Each component is drawn independently between the matching components of the two
            // vectors; (0,0,0,0) and (1,2,0,0) give x in 0–1, y in 0–2, and z and w fixed at 0.
            float x = Random.Range(VectorOne.x, VectorTwo.x);
            float y = Random.Range(VectorOne.y, VectorTwo.y);
            float z = Random.Range(VectorOne.z, VectorTwo.z);
            float w = Random.Range(VectorOne.w, VectorTwo.w);

            return new Vector4(x,y,z,w);
        }
    }
}
