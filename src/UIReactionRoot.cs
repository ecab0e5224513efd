using System;
using UnityEngine;

/// <summary>
/// Base of every panel. UIMgr drives three states: Entered (the panel is open), Shown (its
/// children are active) and Active (its controls take input, through a CanvasGroup on the panel).
/// </summary>
public abstract class UIReactionRoot : MonoBehaviour
{
    /// <summary>
    /// The Canvas on the panel's own object, or null when it has none.
    /// </summary>
    protected Canvas mCanvas;

    private bool mEntered = false;
    private bool mShown = false;
    private bool mActive = false;

    /// <summary>
    /// Raised after OnExit, once the panel is hidden.
    /// </summary>
    public event Action OnExited;

    public virtual void Awake()
    {
        mCanvas = GetComponent<Canvas>();
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Set only by UIMgr. Entering shows the panel before OnEnter runs; exiting runs OnExit, then
    /// hides the panel, makes it inactive and raises OnExited. Setting the current value does
    /// nothing.
    /// </summary>
    public bool Entered
    {
        get { return mEntered; }
        set
        {
            if (mEntered == value)
            {
                return;
            }

            mEntered = value;
            if (mEntered)
            {
                Shown = true;
                OnEnter();
            }
            else
            {
                OnExit();
                Active = false;
                Shown = false;

                if (OnExited != null)
                {
                    OnExited();
                }
            }
        }
    }

    /// <summary>
    /// False while the UI is locked or a higher layer disables this one, and once the panel has
    /// exited: the CanvasGroup on the panel then stops its controls from taking clicks.
    /// </summary>
    public bool Active
    {
        get { return mActive; }
        set
        {
            mActive = value;

            CanvasGroup group = gameObject.FindOrCreate<CanvasGroup>();
            group.interactable = value;
            group.blocksRaycasts = value;
        }
    }

    /// <summary>
    /// Activates or deactivates the panel's children, the same children UIPanel.InitState hides on
    /// a panel that was never entered. Only a change touches them.
    /// </summary>
    public bool Shown
    {
        get { return mShown; }
        set
        {
            if (mShown == value)
            {
                return;
            }

            mShown = value;
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(value);
            }
        }
    }

    protected virtual void OnEnter()
    {
    }

    protected virtual void OnExit()
    {
    }
}
