/*
 * Draws a draggable IMGUI window that shows either device details or the active performance level
 * as a set of stepper rows, next to a frame rate averaged in Update. OnGUI sizes and places the
 * window each frame and hands drawing to DoMyWindow. DoMyWindow builds its GUI styles on first use
 * and routes every option through the generic DrawOption helper, which reports whether the user
 * stepped to a new value. Those results are OR-ed together. When any is true, the window calls
 * ApplySettings on the PerformanceManager singleton and saves the current level to player prefs.
 */
using UnityEngine;
using System;

/// <summary>
/// On-screen window that shows the frame rate and device information and lets the
/// current performance level be tweaked at runtime.
/// </summary>
public class PerformanceManagerUI : MonoBehaviour
{
    private Texture2D background;
    /// <summary>
    /// Toggled by the top button; true shows the DeviceInfo text in place of the two settings
    /// columns.
    /// </summary>
    private bool showDeviceInfo;

    // FPS sampling
    private float totalFPS;
    private int totalFrames;
    /// <summary>
    /// Counts down by scaled frame time from updateInterval; it starts at zero, so the very first
    /// frame publishes a one-frame sample.
    /// </summary>
    private float timeUntilUpdate;
    /// <summary>
    /// The value shown in the window, changed only once per interval; totalFPS and totalFrames
    /// accumulate between readouts.
    /// </summary>
    private float currentFPS;

    // Styles
    private GUIStyle styleBox;
    /// <summary>
    /// Created on first use inside DoMyWindow, because GUI.skin can only be read during OnGUI. The
    /// _L, _R, Bold and Italic variants copy a label style and change only alignment or font style.
    /// </summary>
    private GUIStyle styleButton;
    private GUIStyle styleLabel;
    private GUIStyle styleLabel_L;
    private GUIStyle styleLabelBold;
    private GUIStyle styleLabelBold_R;
    private GUIStyle styleLabelItalic;

    private int windowWidth;
    /// <summary>
    /// Size options for the stepper buttons, recomputed on every window draw from the button
    /// style's text height.
    /// </summary>
    private GUILayoutOption buttonLayoutW;
    private GUILayoutOption buttonLayoutH;
    /// <summary>
    /// Looked up by type on a window draw and cached; while it is null, the scene block is left
    /// out.
    /// </summary>
    private MultiResolutionScene multiResScene;
    private float updateInterval = 0.5f;
    /// <summary>
    /// Starts with zero area, which OnGUI treats as not yet placed.
    /// </summary>
    private Rect windowRect = default(Rect);

    #region Options
    /// <summary>
    /// Draws a labelled value with previous / next buttons. Returns true when the value changed.
    /// </summary>
    protected bool DrawOption<T>(string name, ref T current, T[] values)
    {
        // A row is steppable only with a non-empty list, a non-null current value, and that value
        // present in the list. Otherwise only the labels are drawn and false is returned, so label
        // rows, which pass a null list, never report a change.
        bool selectable = true;
        if (values == null || values.Length == 0)
            selectable = false;
        if (current == null)
            selectable = false;

        // Array.IndexOf matches with Equals, so a value missing from the list, e.g. 9 against the
        // 1..8 range, makes the row read-only.
        int index = selectable ? Array.IndexOf<T>(values, current) : -1;
        if (index < 0)
            selectable = false;

        if (selectable)
            GUILayout.BeginVertical(styleBox);
        else
            GUILayout.BeginVertical();

        // With both name and value present, the name is right-aligned and the value left-aligned
        // so they meet in the middle; either one alone is centred.
        bool hasName = !string.IsNullOrEmpty(name);
        bool hasValue = current != null;

        GUILayout.BeginHorizontal();
        if (hasName)
            GUILayout.Label(name, hasValue ? styleLabelBold_R : styleLabelBold);
        if (hasValue)
            GUILayout.Label(current.ToString(), hasName ? styleLabel_L : styleLabel);
        GUILayout.EndHorizontal();

        // The finally block closes the vertical group opened above on every return path, keeping
        // the IMGUI Begin/End calls balanced.
        try
        {
            if (!selectable)
                return false;

            int newIndex = index;
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("<", buttonLayoutW, buttonLayoutH))
                newIndex--;
            if (GUILayout.Button(">", buttonLayoutW, buttonLayoutH))
                newIndex++;
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // Clamps instead of wrapping: pressing < on the first value gives -1, clamped back to
            // 0, which equals index and reports no change. Pressing both buttons in one frame
            // cancels out.
            newIndex = Math.Min(newIndex, values.Length - 1);
            newIndex = Math.Max(newIndex, 0);
            if (newIndex == index)
                return false;

            // Writes back through ref, so the caller's field now holds the new value.
            current = values[newIndex];
            return true;
        }
        finally
        {
            GUILayout.EndVertical();
        }
    }

    protected bool DrawOption_Label(string name, string label)
    {
        string value = label;
        // The null list makes this a display-only row, which always returns false.
        return DrawOption<string>(name, ref value, null);
    }

    protected bool DrawOption_Label(string name)
    {
        string value = null;
        // A name with no value, used as a section heading.
        return DrawOption<string>(name, ref value, null);
    }

    protected bool DrawOption_Bool(string name, ref bool current)
    {
        // Steps between false and true in that order.
        return DrawOption<bool>(name, ref current, new bool[] { false, true });
    }

    protected bool DrawOption_Enum<T>(string name, ref T current)
    {
        // Enum.GetValues returns members sorted by underlying value, which sets the stepping
        // order.
        T[] values = (T[])Enum.GetValues(typeof(T));
        return DrawOption<T>(name, ref current, values);
    }

    protected bool DrawOption_Enum<T>(string name, ref T current, T max)
    {
        T[] allValues = (T[])Enum.GetValues(typeof(T));
        // Only members up to and including max in value order are offered; if max is not found,
        // maxIndex is -1, the array is empty and the row is read-only.
        int maxIndex = Array.IndexOf<T>(allValues, max);
        T[] values = new T[maxIndex + 1];
        for (int i = 0; i <= maxIndex; i++)
            values[i] = allValues[i];
        return DrawOption<T>(name, ref current, values);
    }

    protected bool DrawOption_Int(string name, ref int current, int min, int max)
    {
        // Inclusive range: min 1 and max 8 give count 8 and the values 1 through 8.
        int count = max - min + 1;
        int[] values = new int[count];
        for (int i = 0; i < count; i++)
            values[i] = min + i;
        return DrawOption<int>(name, ref current, values);
    }
    #endregion

    #region MonoBehaviour
    void Update()
    {
        float deltaTime = Time.deltaTime;
        timeUntilUpdate -= deltaTime;
        // Time.deltaTime is scaled by Time.timeScale, so this ratio is the real rate of this
        // frame. At timeScale 0.5 with a real 1/60 s frame, deltaTime is 1/120 and the sample is
        // 60.
        totalFPS += Time.timeScale / deltaTime;
        ++totalFrames;

        if (timeUntilUpdate <= 0.0)
        {
            // Mean of the per-frame rates over the interval, e.g. 30 frames each sampled at 60
            // give 60; the accumulators then reset.
            currentFPS = totalFPS / totalFrames;
            timeUntilUpdate = updateInterval;
            totalFPS = 0f;
            totalFrames = 0;
        }
    }

    void DoMyWindow(int windowID)
    {
        // Built once from the active skin. The derived styles copy styleLabel or styleLabelBold,
        // so those are created before them.
        if (styleBox == null)
        {
            styleBox = new GUIStyle(GUI.skin.box);
        }
        if (styleButton == null)
        {
            styleButton = new GUIStyle(GUI.skin.button);
            styleButton.alignment = TextAnchor.MiddleCenter;
        }
        if (styleLabel == null)
        {
            styleLabel = new GUIStyle(GUI.skin.label);
            styleLabel.alignment = TextAnchor.MiddleCenter;
        }
        if (styleLabel_L == null)
        {
            styleLabel_L = new GUIStyle(styleLabel);
            styleLabel_L.alignment = TextAnchor.MiddleLeft;
        }
        if (styleLabelBold == null)
        {
            styleLabelBold = new GUIStyle(styleLabel);
            styleLabelBold.fontStyle = FontStyle.Bold;
        }
        if (styleLabelBold_R == null)
        {
            styleLabelBold_R = new GUIStyle(styleLabelBold);
            styleLabelBold_R.alignment = TextAnchor.MiddleRight;
        }
        if (styleLabelItalic == null)
        {
            styleLabelItalic = new GUIStyle(styleLabel);
            styleLabelItalic.fontStyle = FontStyle.Italic;
        }

        // Buttons are twice as tall as the "<>" text in the button style, and their minimum width
        // is a fixed multiple of that height.
        GUIContent sizeContent = new GUIContent("<>");
        Vector2 buttonSize = styleButton.CalcSize(sizeContent);
        buttonLayoutW = GUILayout.MinWidth(buttonSize.y * 2f * 987f / 610f);
        buttonLayoutH = GUILayout.Height(buttonSize.y * 2f);

        // The result is cached. While it is null, the search is repeated on each draw until a
        // MultiResolutionScene is found.
        if (multiResScene == null)
            multiResScene = FindObjectOfType<MultiResolutionScene>();

        bool changed = false;
        // The option rows below write into fields of this level through ref parameters.
        PerformanceManager.Level level = PerformanceManager.currentLevel;

        GUILayout.BeginVertical(GUILayout.Width(windowWidth));

        GUILayout.BeginHorizontal(GUILayout.Width(windowWidth));
        GUILayout.FlexibleSpace();
        // The caption names the view that a click switches to.
        if (GUILayout.Button(showDeviceInfo ? "Show Settings" : "Show Device Info", styleButton, buttonLayoutW, buttonLayoutH))
            showDeviceInfo = !showDeviceInfo;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        if (showDeviceInfo)
        {
            // A new DeviceInfo is built on each draw, so the shown values are freshly captured;
            // building it also reads the QualityManager singleton.
            QualityManager.DeviceInfo info = new QualityManager.DeviceInfo();
            GUILayout.TextArea(info.ToString());
        }
        else
        {
            GUILayout.BeginHorizontal(GUILayout.Width(windowWidth));

            // Left column
            GUILayout.BeginVertical(GUILayout.Width(windowWidth / 2));

            GUILayout.BeginVertical(styleBox);
            changed |= DrawOption_Label("Display:", string.Format("{0}x{1} ({2} DPI)", Screen.width, Screen.height, Screen.dpi));
            changed |= DrawOption_Enum<MultiResolutionDisplay.ETargetDensity>("Target:", ref level.dpiTarget);
            GUILayout.EndVertical();

            if (multiResScene != null)
            {
                GUILayout.BeginVertical(styleBox);
                // The render size comes from the scene object, while the scale fraction shown is
                // the one held in level and stepped below.
                changed |= DrawOption_Label("Scene:", string.Format("{0}x{1} ({2}/{3} scale)", multiResScene.GetRenderWidth(), multiResScene.GetRenderHeight(), level.multiResScaleNumerator, level.multiResScaleDenominator));
                changed |= DrawOption_Label("Format / MSAA:", string.Format("{0} / {1}x", multiResScene.GetRenderFormat(), (int)multiResScene.GetRenderAntiAliasing()));
                changed |= DrawOption_Int("Scene Scale Numerator:", ref level.multiResScaleNumerator, 1, 8);
                changed |= DrawOption_Int("Scene Scale Denominator:", ref level.multiResScaleDenominator, 1, 8);
                changed |= DrawOption_Enum<RenderTexWrapper.AntiAlias>("Scene Anti-Aliasing:", ref level.sceneAntiAlias);
                GUILayout.EndVertical();
            }

            GUILayout.BeginVertical(styleBox);
            changed |= DrawOption_Label("Misc Options");
            changed |= DrawOption_Bool("Shadows:", ref level.shadows);
            changed |= DrawOption_Bool("Screen Water:", ref level.useScreenWater);
            GUILayout.EndVertical();

            GUILayout.EndVertical();

            // Right column
            GUILayout.BeginVertical(GUILayout.Width(windowWidth / 2));

            GUILayout.BeginVertical(styleBox);
            changed |= DrawOption_Label("FPS:", currentFPS.ToString("n2"));
            GUILayout.EndVertical();

            GUILayout.BeginVertical(styleBox);
            changed |= DrawOption_Label("Asset Bundles:", AssetBundleManager.variantLevel.ToString());
            GUILayout.BeginHorizontal();
            // Choices stop at the xd member. The row above shows AssetBundleManager.variantLevel,
            // while this stepper edits the level's own field.
            changed |= DrawOption_Enum<AssetBundleManager.BundleVariantLevel>("* Load:", ref level.bundleVariantLevel, AssetBundleManager.BundleVariantLevel.xd);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();

            GUILayout.BeginVertical(styleBox);
            changed |= DrawOption_Label("Prefab Stream Detail:", PrefabStream.detailLevel.ToString());
            GUILayout.BeginHorizontal();
            changed |= DrawOption_Enum<PrefabStream.DetailLevel>("Stream:", ref level.streamDetailLevel);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();

            GUILayout.BeginVertical(styleBox);
            changed |= DrawOption_Label("Ambient Life Detail");
            changed |= DrawOption_Enum<PerformanceManager.Level.AmbientLifeLevel>("Birds:", ref level.ambientBirds);
            changed |= DrawOption_Enum<PerformanceManager.Level.AmbientLifeLevel>("Walkers:", ref level.ambientWalkers);
            GUILayout.EndVertical();

            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();

        // Apply and save run at most once per draw, however many rows changed.
        if (changed)
        {
            SingletonMonoBehaviour<PerformanceManager, CreateOnRequest>.instance.ApplySettings();
            PerformanceManager.currentLevel.SaveToPrefs();
        }

        // Called last so the controls above get mouse events first; the rest of the window then
        // acts as a drag handle.
        GUI.DragWindow();
    }

    void OnGUI()
    {
        // Recomputed every frame: a 1000 px wide screen gives 850, halfWidth 425 and centerX 500.
        windowWidth = Mathf.FloorToInt(Screen.width * 0.85f);
        int halfWidth = windowWidth / 2;
        int centerX = Screen.width / 2;
        int centerY = Screen.height / 2;

        // Placed only on the first pass, when the area is zero: x = 500 - 425 = 75 in the example
        // centres it horizontally, and height 0 lets GUILayout size it. Later passes keep the
        // dragged position.
        if (windowRect.width * windowRect.height <= 0f)
            windowRect = new Rect(centerX - halfWidth, centerY - halfWidth, halfWidth * 2, 0f);

        // GUILayout.Window returns the possibly dragged rect, which is kept for the next frame.
        windowRect = GUILayout.Window(0, windowRect, DoMyWindow, "Performance", GUILayout.ExpandHeight(true));
    }
    #endregion
}
