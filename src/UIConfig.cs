using UnityEngine;

/// <summary>
/// The UI layers, what each layer does to the layers below it, and the shared UI colours.
/// </summary>
public static class UIConfig
{
    /// <summary>
    /// Indices into the per-layer arrays and the canvas sorting order: a higher value draws in
    /// front.
    /// </summary>
    public enum LayerNames
    {
        Panel = 0,              // full-screen panels
        Popup = 1,              // popups opened over a panel
        DialogueOverlay = 2,    // story dialogue over the popups; CloseTopLayer never closes it
        Confirmations = 3,      // confirmations and messages that need an answer
        Error = 4,              // the error popup, in front of everything
    }

    public const int kNumLayers = 5;

    /// <summary>
    /// One mask per layer, indexed by (int)LayerNames; filled by CreateMasks.
    /// </summary>
    public static UILayerMask[] masks;

    /// <summary>
    /// No layer hides another. Popups, confirmations and errors are modal, so the layers below
    /// them take no input; the dialogue overlay leaves the layers below it active.
    /// </summary>
    public static void CreateMasks()
    {
        masks = new UILayerMask[kNumLayers];
        masks[(int)LayerNames.Panel] = new UILayerMask(0, false);
        masks[(int)LayerNames.Popup] = new UILayerMask(0, true);
        masks[(int)LayerNames.DialogueOverlay] = new UILayerMask(0, false);
        masks[(int)LayerNames.Confirmations] = new UILayerMask(0, true);
        masks[(int)LayerNames.Error] = new UILayerMask(0, true);
    }

    /// <summary>
    /// Colours shared by text, buttons and stat values.
    /// </summary>
    public static class UIColor
    {
        public static readonly Color PrimaryText = Color.white;
        public static readonly Color SecondaryText = new Color(0.7f, 0.7f, 0.7f);
        public static readonly Color DisabledText = new Color(0.4f, 0.4f, 0.4f);
        public static readonly Color HighlightText = new Color(0.89f, 0.65f, 0.14f);

        public static readonly Color PrimaryButton = new Color(0.81f, 0.19f, 0.12f);
        public static readonly Color PrimaryButtonHighlighted = new Color(0.95f, 0.35f, 0.25f);

        public static readonly Color StatNormal = Color.white;
        public static readonly Color StatBuffed = new Color(0.28f, 0.6f, 0.28f);
        public static readonly Color StatPass = new Color(0.28f, 0.6f, 0.28f);
        public static readonly Color StatFail = new Color(0.81f, 0.19f, 0.12f);
        public static readonly Color StatHealthWounded = new Color(0.78f, 0.36f, 0.12f);
    }
}
