/*
 * Base for every panel managed by UIMgr. On Awake it sets its canvas sorting order from its layer,
 * registers with the manager and, if it has no parent, moves under a root-level UIRoot object. It
 * then starts a coroutine that, two frames later, hides its children if it was not entered yet and
 * moves an overlay canvas onto the particle camera. Open and Close go through UIMgr so the layer
 * slots stay consistent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIPanel : UIReactionRoot
{
    public abstract UIConfig.LayerNames Layer { get; }

    // Overridded for special cases such as the Megamenu
    protected virtual bool ForceSortOrder
    {
        get { return true; }
    }

    [Header("UI Mgr Settings")]
    [Tooltip("If true, this layer blocks clicks on objects in the world (even in areas where the UI isn't!)")]
    public bool BlockWorld = true;
    [Tooltip("When false, this panel will not replace other panels on the layer")]
    public bool ExclusiveToLayer = true;
    [Tooltip("Does this cover the majority of the screen? If so, games can potentially optimize battery use by not rendering the scene behind it")]
    public bool CoversScreen = true;

    public Button EscapeButton;

    /// <summary>
    /// Change to a different panel.  Returns the new panel.
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public UIPanel GotoPanel(Type t)
    {
        return UIMgr.Instance.GotoPanel(t);
    }

    public virtual void OnEscapePressed()
    {
        if (EscapeButton != null)
        {
            EscapeButton.onClick.Invoke();
        }
        else
        {
            // With no escape button assigned, escape asks for confirmation and quits the
            // application on confirm.
            ConfirmationPopupPanel.Build()
                .Title("Quit Game")
                .Message("Are you sure you wish to quit the game?")
                .OnConfirm(() => { Application.Quit(); })
                .Show();
        }
    }

    public void Close()
    {
        // An entered exclusive panel empties its layer's slot through UIMgr, which also recomputes
        // the layers; otherwise only Entered is cleared and nothing is recomputed.
        if ((ExclusiveToLayer == true) && Entered)
        {
            UIMgr.Instance.CloseLayer(Layer);
        }
        else
        {
            Entered = false;
        }
    }

    public void Open()
    {
        UIMgr.Instance.GotoPanel(GetType());
    }

    public override void Awake()
    {
        base.Awake();

        if (mCanvas != null && ForceSortOrder)
        {
            bool wasEnabled = mCanvas.enabled;
            mCanvas.enabled = false;
            // The sorting order equals the layer's int value, so panels on higher layers draw on
            // top.
            mCanvas.sortingOrder = (int)Layer;
            mCanvas.enabled = wasEnabled; // avoid the canvas being regnerated, because apparently that can be very slow
        }

        UIMgr.Instance.Register(this);

        //Parent up to UIROOT
        if (transform.parent == null)
        {
            var UIRootObj = GameObject.Find("/UIRoot");
            if (UIRootObj == null) UIRootObj = new GameObject("UIRoot");
            transform.SetParent(UIRootObj.transform);
        }

        StartCoroutine(InitState());
    }

    public bool isInitialized { get; private set; }

    IEnumerator InitState()
    {
        // Entered is checked only after two end-of-frame waits, so a panel entered in that window
        // keeps its children active.
        yield return Yielders.EndOfFrame;
        yield return Yielders.EndOfFrame;
        
        if (Entered == false)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        isInitialized = true;

        if (ForceSortOrder)
        {
            // && binds tighter than ||, so this matches an overlay canvas or a camera-space canvas
            // with no camera; either one ends up rendered by UIParticleCamera's camera.
            if (mCanvas.renderMode == RenderMode.ScreenSpaceOverlay
                || (mCanvas.renderMode == RenderMode.ScreenSpaceCamera) && (mCanvas.worldCamera == null))
            {
                mCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                mCanvas.worldCamera = UIParticleCamera.instance.cam;
            }
        }
    }

    protected override void OnDestroy()
    {
        // Unregistering before the base teardown also clears this panel's layer slot.
        UIMgr.Instance.Unregister(this);
        
        base.OnDestroy();
    }
}
