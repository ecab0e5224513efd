using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Validation;

/// <summary>
/// The curtain CanvasGroup's alpha drives every fade. Whether anything is drawn at all depends on
/// whether the Canvas is enabled.
/// </summary>
[RequireComponent(typeof(Canvas),typeof(CanvasRenderer),typeof(CanvasGroup))]
[RequireComponent(typeof(CanvasScaler))]
public class SceneFader : SingletonMonoBehaviour<SceneFader, CreateOnRequest>
{
    private Canvas SceneFaderCanvas;
    private CanvasGroup sfCanvasGroup;

    [Header("Curtain Image; overlays EVERYTHING")]
    [Required(Required.NO_VALUE, "SceneFader MUST have a Curtain Image", false, false)]
    public Image curtainImage;
    [Header("Loading Image; overlays everything except the Curtain")]
    public RawImage loadingImage;
    [HideInInspector]
    public bool locked = true;

    public override void Awake()
    {
        ///SINGLETON AWAKE

        base.Awake();
        // TryCache reads the curtain image's object, so curtainImage must be assigned before this
        // runs.
        TryCache();
        // The curtain never takes input or blocks clicks, even when fully opaque.
        sfCanvasGroup.interactable = false;
        sfCanvasGroup.blocksRaycasts = false;
        loadingImage.enabled = true;
        curtainImage.color = Color.black;
        //Do not clear, we might need to be responsive to these from the start!
    }

    private void TryCache()
    {
        if (SceneFaderCanvas == null)
        {
            SceneFaderCanvas = GetComponent<Canvas>();
        }
        if (sfCanvasGroup == null)
        {
            // The CanvasGroup comes from the curtain image's object, not from the one this
            // component sits on.
            sfCanvasGroup = curtainImage.gameObject.GetComponent<CanvasGroup>();
        }
        // Overlay mode makes the curtain draw above every scene camera.
        if(SceneFaderCanvas.renderMode != RenderMode.ScreenSpaceOverlay) { SceneFaderCanvas.renderMode = RenderMode.ScreenSpaceOverlay; }
    }

    /// <summary>
    /// The SUPER method that handles ALL SceneFaderFade scenes. Simple typing let's us branch into this from anywhere without intermediates,
    /// and we MUST have even the most variable scenes so that the code does not branch terribly.
    /// </summary>
    /// <param name="delay">Should we wait a smidge before starting the fade?</param>
    /// <param name="stayEnabled">Should we keep drawing this </param>
    public IEnumerator FadeCoroutine(float fadeTime, Color color, float delay, float startIntensity, float targetIntensity, bool stayEnabled = false, Ease ease = Ease.InOutCubic, System.Action a = null)
    {
        // If a reference is missing, this call only tries to re-cache and then exits. Nothing
        // fades and the callback is not run.
        if(SceneFaderCanvas == null || sfCanvasGroup == null || curtainImage == null)
        {
            TryCache();
            yield break;
        }

        // Nothing on screen changes during the delay, so the curtain keeps its earlier state until
        // it ends.
        yield return Yielders.Seconds(delay);

        //Set the color of the curtain
        instance.curtainImage.color = color;
        //Draw it!
        instance.SceneFaderCanvas.enabled = true;
        //Set the alpha!
        instance.sfCanvasGroup.alpha = startIntensity;

        // Alpha moves from startIntensity to targetIntensity over fadeTime.
        DOTween.To(() => SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.sfCanvasGroup.alpha, x => SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.sfCanvasGroup.alpha = x, targetIntensity, fadeTime).SetEase(ease);
        // This waits the same length of time as the tween rather than for the tween to finish.
        yield return Yielders.Seconds(fadeTime);

        //If we're allowed to stop drawing the canvas entirely, do so to save framerate
        instance.SceneFaderCanvas.enabled = stayEnabled;

        // The callback runs only after the canvas has been switched on or off.
        if (a != null)
        { 
            a();
        }

        yield break;
    }

    /// <summary>
    /// Fade in to nothing
    /// </summary>
    public static void FadeIn(float fadeTime, Color color, float delay = 0.0f, bool stayEnabled = false, Ease ease = Ease.InOutCubic, System.Action a = null)
    {
        // Alpha goes from 1 to 0. By default the canvas is then switched off.
        instance.StartCoroutine(instance.FadeCoroutine(fadeTime, color, delay, 1F, 0.0f, stayEnabled, ease, a));
    }

    /// <summary>
    /// Fade in from the black curtain
    /// </summary>
    public static void FadeIn(float fadeTime)
    {
        FadeIn(fadeTime, Color.black);
    }

    /// <summary>
    /// Fade out to the curtain color
    /// </summary>
    public static void FadeOut(float fadeTime, Color color, float delay = 0.0f, bool stayEnabled = true, Ease ease = Ease.InOutCubic, System.Action a = null)
    {
        // Alpha goes from 0 to 1. By default the canvas stays on, so the curtain keeps covering
        // the screen.
        instance.StartCoroutine(instance.FadeCoroutine(fadeTime, color, delay, 0.0f, 1.0F, stayEnabled, ease, a));
    }

    /// <summary>
    /// Fade out to the black curtain
    /// </summary>
    public static void FadeOut(float fadeTime)
    {
        FadeOut(fadeTime, Color.black);
    }

    /// <summary>
    /// Fades-in a clean image (tex) using a texture to smooth out the process (innerDelay is presumably loading time). 
    /// </summary>
    public static void FadeToRawImage(Texture tex, float fadeTime, Color color, float delay = 0.0f, float innerDelay = 0.3f, Ease ease = Ease.InOutCubic, System.Action a = null)
    {
        //We don't always want to change the raw image, maybe we're recovering from a placeholder image? 
        if(tex != null)
        {
            // A null texture keeps whatever texture the loading image already shows.
            instance.loadingImage.texture = tex;
        }
        instance.StartCoroutine(instance.FadeImageCoroutine(true, fadeTime, color, delay, innerDelay, ease, a));
    }

    /// <summary>
    /// Fades-out a clean image (tex) using a texture to smooth out the process (innerDelay is presumably loading time). 
    /// </summary>
    public static void FadeOutRawImage(float fadeTime, Color color, float delay = 0.0f, float innerDelay = 0.3f, Ease ease = Ease.InOutCubic, System.Action a = null)
    {
        instance.StartCoroutine(instance.FadeImageCoroutine(false, fadeTime, color, delay, innerDelay, ease, a));
    }

    /// <summary>
    /// Fade into or out of a texture.
    /// </summary>
    /// <returns>The image coroutine.</returns>
    /// <param name="showLoadingImage">If set to <c>true</c> show loading image.</param>
    /// <param name="fadeTime">Fade time.</param>
    /// <param name="color">Color.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="innerDelay">Inner delay.</param>
    public IEnumerator FadeImageCoroutine(bool showLoadingImage, float fadeTime, Color color, float delay = 0.0f, float innerDelay = 0.3f, Ease ease = Ease.InOutCubic, System.Action a = null)
    {

        // As in FadeCoroutine, a missing reference only re-caches and exits without running the
        // callback.
        if (SceneFaderCanvas == null || sfCanvasGroup == null || curtainImage == null)
        {
            TryCache();
            yield break;
        }

        yield return Yielders.Seconds(delay);

        //Set the color of the curtain
        instance.curtainImage.color = color;
        //Draw it!
        instance.SceneFaderCanvas.enabled = true;
        //Set the alpha!
        instance.sfCanvasGroup.alpha = 0f;

        DOTween.To(() => SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.sfCanvasGroup.alpha, x => SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.sfCanvasGroup.alpha = x, 1f, fadeTime).SetEase(ease);
        yield return Yielders.Seconds(fadeTime);

        // The loading image is switched while the curtain is fully opaque, so the swap is never
        // seen.
        instance.loadingImage.enabled = showLoadingImage;

        DOTween.To(() => SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.sfCanvasGroup.alpha, x => SingletonMonoBehaviour<SceneFader, CreateOnRequest>.instance.sfCanvasGroup.alpha = x, 0f, fadeTime).SetEase(ease);
        // With fadeTime 0.5, innerDelay 0.3 and delay 0, the callback runs at 0.5 + 0.8 = 1.3s.
        // The canvas is left enabled.
        yield return Yielders.Seconds(innerDelay + fadeTime);

        if (a != null)
        {
            a();
        }

        yield break;
    }

    /// <summary>
    /// Given a Color (and alpha), Display it on the curtain
    /// </summary>
    public static void DrawColor(Color color, float alpha = 1F)
    {

        if (instance.SceneFaderCanvas == null)
        {
            Debug.LogError("SceneFaderCanvas is null");
            return;
        }

        //Set the color of the curtain
        instance.curtainImage.color = color;

        //Set the alpha!
        instance.sfCanvasGroup.alpha = alpha;
        //Turn it on AFTER we've swathed it in our colors, so we never get a bad screen flash
        instance.SceneFaderCanvas.enabled = true;
    }

    /// <summary>
    /// Stop drawing the curtain canvas
    /// </summary>
    public static void StopDrawing()
    {
        // Running fades are not stopped. A fade that is still going sets the canvas state again
        // when it ends.
        instance.SceneFaderCanvas.enabled = false;        
    }

    /// <summary>
    /// Fades out to the color, then fades back in after the delay.
    /// </summary>
    public static void FadeInOut(float fadeInTime, float delay, float fadeOutTime, Color color, bool stayEnabled = false, Ease ease = Ease.InOutCubic, System.Action a = null)
    {
        // Both fades start in the same frame, and FadeIn waits for delay before it begins. Action
        // a is handed to both, so it is invoked once per fade.
        FadeOut(fadeOutTime, color, 0.0f, true, ease, a);
        FadeIn(fadeInTime, color, delay, stayEnabled, ease, a);
    }

}
