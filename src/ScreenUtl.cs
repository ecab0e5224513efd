using UnityEngine;

public class ScreenUtl  {

    /// <summary>
    /// 0 means not yet computed. A zero result is recomputed on the next read.
    /// </summary>
    private static float screenSizeInches = 0;
    /// <summary>
    /// Determine the screen size / dimensions based on the DPI width/height
    /// </summary>
    public static float ScreenSizeInches
    {
        get
        {
            if (screenSizeInches == 0.0f)
            {
                screenSizeInches = ScreenUtl.CalcDiagonalScreenSize();
            }
            return screenSizeInches;
        }
    }

    public static float DPI
    {
        get
        {
            float d = Screen.dpi;
            //Use these bounds for sanity on devices reporting unusual values
            if (d < 25f || d > 1000f)
            {
                d = 150f;
            }
            return d;
        }
    }

    public static float CalcDiagonalScreenSize()
    {
        // For example, 1920x1080 at 441 dpi gives sqrt(4852800) ≈ 2203 px, and 2203 / 441 ≈ 5.0
        // inches.
        return Mathf.Sqrt(Screen.width*Screen.width + Screen.height*Screen.height) / ScreenUtl.DPI;
    }

}
