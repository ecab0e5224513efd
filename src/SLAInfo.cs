/*
 * Static helpers give the texture level range and smoothness bounds, narrowed on low-end devices.
 */
using UnityEngine;

public sealed class SLAInfo
{
    public static int kDefaultTexLevelMax = 8;
    public static int kDefaultTexLevelMin = 5;
    public static float kDefaultSmoothMax = 0.8156863f;

    static public bool IsLowEnd()
    {
        return (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2) || (SystemInfo.graphicsShaderLevel < 30);
    }

    static public int TexLevelMax()
    {
        return (IsLowEnd() ? kDefaultTexLevelMax - 1 : kDefaultTexLevelMax);
    }

    static public int TexLevelMin()
    {
        // On low-end devices the range collapses to one level: max 7, min 7, count 1.
        return (IsLowEnd() ? TexLevelMax() : kDefaultTexLevelMin);
    }

    static public int TexLevelCnt()
    {
        return TexLevelMax() - TexLevelMin() + 1;
    }

    static public float SmoothMax()
    {
        int delta = kDefaultTexLevelMax - TexLevelMax();
        // Each level below the default max halves the value: 0.8156863 by default, 0.8156863 / 2
        // on low-end.
        return kDefaultSmoothMax / (1<<delta);
    }

    static public float SmoothMin()
    {
        int delta = TexLevelCnt() - 1;
        // The default count of 4 gives delta 3, so 0.8156863 / 8, while a low-end count of 1
        // leaves it undivided.
        return kDefaultSmoothMax / (1<<delta);
    }
}
