using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts into uv1 each vertex position divided by the rect size. Each axis is then mirrored according
/// to the pivot, blending between the plain and flipped values.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class RectToUV1 : BaseMeshEffect
{

    public override void ModifyMesh(VertexHelper vh)
    {
        RectTransform rt = GetComponent<RectTransform>();
        Rect     r  = rt.rect;

        UIVertex vert = new UIVertex();

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vert, i);
            Vector2 fakeUV = new Vector2(vert.position.x / r.width, vert.position.y / r.height);

            vert.uv1 = LerpUV(rt, fakeUV);

            vh.SetUIVertex(vert, i);
        }
    }

    // If object pivot is lower left, then do not flip, if it is upper right, flip both. UV becomes (1-u, 1-v, 0,0)
    public Vector2 LerpUV(RectTransform rt, Vector2 fakeUV)
    {
        // The flipped value is one minus the clamped magnitude, so 0.25 becomes 0.75, and anything
        // beyond -1..1 becomes 0.
        Vector2 invertedFakeUV = new Vector2(1 - Mathf.Clamp01(Mathf.Abs(fakeUV.x)), 1 - Mathf.Clamp01(Mathf.Abs(fakeUV.y)));


        Vector2 comparisonFakeUV = fakeUV;
        // The weight is 0 for a pivot of 0.5 or below and 1 at pivot 1. A pivot of 0.75 lands
        // halfway, giving 0.5 for an input of 0.25.
        float lerpX = Mathf.Lerp(comparisonFakeUV.x, invertedFakeUV.x, Mathf.Clamp01(rt.pivot.x-0.5f)*2);
        float lerpY = Mathf.Lerp(comparisonFakeUV.y, invertedFakeUV.y, Mathf.Clamp01(rt.pivot.y - 0.5f)*2);

        Vector2 adjustFakeUV = new Vector2(lerpX,lerpY);

        return adjustFakeUV;
    }

}
