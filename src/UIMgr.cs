/*
 * Keeps the registry and layer stack for UI panels. Panels register themselves. GotoPanel either
 * puts an exclusive panel into its layer's single slot, un-entering the previous occupant, or just
 * enters a non-exclusive panel. SetTopLayerActive then walks the layers from the top down and uses
 * UIConfig's per-layer masks to decide which panels are interactive and which are shown. It raises
 * OnCoveredChanged when screen coverage flips. Locking the UI deactivates every slotted panel and
 * every entered non-exclusive panel, and makes escape handling do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-layer rule: hideFlags is a bitmask where bit i hides layer i once this layer holds a panel,
/// and disableLowerLayers makes the panels on all lower layers inactive.
/// </summary>
public class UILayerMask
{
    public int hideFlags = 0;
    public bool disableLowerLayers = false;

    public UILayerMask(int hides, bool disableLower)
    {
        hideFlags = hides;
        disableLowerLayers = disableLower;
    }
}

public class UIMgr
{
	#region Singleton
	private static UIMgr instance;
	public static UIMgr Instance
	{
		get
		{
			if (instance == null)
			{
				// Created on first access; the constructor builds UIConfig's masks, which
				// SetTopLayerActive indexes by layer.
				instance = new UIMgr();			
			}
            
			return instance;
		}
	}

	public UIMgr()
	{
        UIConfig.CreateMasks();
	}
	#endregion
	
    public delegate void CoveredChangedHandler(bool newValue);
    public event CoveredChangedHandler OnCoveredChanged;

    public bool isCoveringWorld { get; private set; }

	// All registered panels
	private List<UIPanel> allPanels = new List<UIPanel>();

    /// <summary>
    /// One slot per layer, holding the exclusive panel entered on it and indexed by the layer's int
    /// value; null when the layer is empty.
    /// </summary>
    UIPanel[] activePanels = new UIPanel[UIConfig.kNumLayers];

    bool mUILocked = false;

	public void Register(UIPanel s)
	{
		allPanels.Add(s);
	}
	
	public void Unregister(UIPanel s)
	{
		allPanels.Remove(s);
        // The slot is cleared too, so later layer walks no longer see this panel; visibility is
        // not recomputed here.
        if (activePanels[(int)s.Layer] == s)
        {
            activePanels[(int)s.Layer] = null;
        }
	}

	public T FindPanel<T>() where T : UIPanel
	{
		foreach (var s in allPanels)
		{
			// The match is on the exact type, so a subclass of T is not returned.
			if (s.GetType() == typeof(T))
			{
				return s as T;
			}
		}
		return null;
	}

    public UIPanel FindPanel(System.Type t)
    {
        for (int i = 0; i < allPanels.Count; ++i )
        {
            UIPanel p = allPanels[i];
            if (p.GetType() == t)
            {
                return p;
            }
        }

        return null;
    }

    public UIPanel FindPanelByName(string typeName)
    {
        for (int i = 0; i < allPanels.Count; ++i)
        {
            UIPanel p = allPanels[i];
            if (p.GetType().Name == typeName)
            {
                return p;
            }
        }
        return null;
    }

    public bool IsUILocked
    {
        get
        {
            return mUILocked;
        }
        set
        {
            if (mUILocked != value)
            {
                mUILocked = value;
                
                // Recomputing on every change applies the lock to all panels, or lifts it, at
                // once.
                SetTopLayerActive();

                if (OnUILockedChanged != null)
                {
                    OnUILockedChanged(value);
                }
            }
        }
    }

    public event Action<bool> OnUILockedChanged;

    /// <summary>
    /// Locks the UI silently.  Useful for when the game first loads.
    /// You'd rather not fire off events at that time in many cases.    
    /// </summary>
    public void LockUIQuiet()
    {
        if (mUILocked == false)
        {
            mUILocked = true;
            SetTopLayerActive();
        }
    }

    public void OnEscapeKeyPressed()
    {
        if (IsUILocked)
        {
            return;
        }

        // Only the highest occupied slot gets the escape; lower layers and non-exclusive panels
        // never receive it.
        int i = UIConfig.kNumLayers -1 ;
        while(i >= 0)
        {
            if (activePanels[i] != null)
            {
                activePanels[i].OnEscapePressed();
                return;
            }

            --i;
        }
    }

    public void CloseTopLayer()
    {
        int i = UIConfig.kNumLayers - 1;
        while (i >= 0)
        {
            var panel = activePanels[i];
            // A panel on the DialogueOverlay layer is skipped, so the next occupied layer below it
            // is closed instead.
            if (panel != null && i != (int)UIConfig.LayerNames.DialogueOverlay)
            {
                panel.Close();
                return;
            }
            --i;
        }
    }

    /// <summary>
    /// With a lock, every slotted panel starts disabled and maxEnabled is past the top layer.
    /// Example with three layers where only layer 2 has a mask, hideFlags 0b001 and
    /// disableLowerLayers true, and all three slots are full: layer 2 is active and shown, and
    /// maxEnabled becomes 2. Layer 1 is shown but inactive, and layer 0 is inactive and hidden.
    /// </summary>
    void SetTopLayerActive()
    {
        var disabled = false;
        var maxEnabled = -1;
        if (IsUILocked)
        {
            maxEnabled = UIConfig.kNumLayers;
            disabled = true;
        }

        bool coveringScreen = false;

        int flags = 0;
        for (int i = UIConfig.kNumLayers - 1; i >= 0; --i)
        {
            var layer = activePanels[i];
            if (layer != null)
            {
                layer.Active = !disabled;
                flags |= UIConfig.masks[i].hideFlags;
                // flags already includes this layer's own mask and those of occupied layers above
                // it, so a layer can hide itself.
                layer.Shown = (flags & (1 << i)) == 0;

                if (layer.CoversScreen && layer.Shown)
                {
                    coveringScreen = true;
                }

                if (!disabled)
                {
                    disabled = UIConfig.masks[i].disableLowerLayers;
                }

                // Recorded only once, at the highest disabling layer, because lower indices never
                // exceed it.
                if (disabled && i > maxEnabled)
                {
                    maxEnabled = i;
                }
            }

        }

        for (var i = 0; i < allPanels.Count; i++)
        {
            var panel = allPanels[i];
            if (!panel.ExclusiveToLayer && panel.Entered)
            {
                // The disabling layer itself is included by >=. With no disabling layer and no
                // lock, maxEnabled stays -1 and all entered non-exclusive panels are active.
                panel.Active = ((int)panel.Layer >= maxEnabled);
            }
        }

        // The event fires only when coverage actually changes.
        if (isCoveringWorld != coveringScreen)
        {
            isCoveringWorld = coveringScreen;

            if (OnCoveredChanged != null)
            {
                OnCoveredChanged(isCoveringWorld);
            }
        }
    }

    public bool IsWorldBlocked()
    {
        // A locked UI reports the world as not blocked.
        if (IsUILocked) return false;

        int i = UIConfig.kNumLayers -1 ;
        while(i >= 0)
        {
            if (activePanels[i] != null && activePanels[i].BlockWorld)
            {
                return true;
            }

            --i;
        }

        return false;
    }
	
	public UIPanel GotoPanel(Type type)
	{
		UIPanel panel = FindPanel(type);
		// Unity's bool conversion also treats a destroyed panel as missing.
		if (!panel)
		{
			return null;
		}

        if (panel.ExclusiveToLayer )
        {

            var layer = (int)panel.Layer;
            // Going to the panel that already holds the slot only re-enters it and refreshes the
            // layers.
            if (activePanels[layer] == panel)
            {
                panel.Entered = true;
                SetTopLayerActive();
                return panel;
            }

		    if (activePanels[layer] != null)
            {
			    // The previous occupant is only un-entered, not closed through Close or destroyed.
			    activePanels[layer].Entered = false;
            }
            activePanels[layer] = panel;
            panel.Entered = true;
            SetTopLayerActive();
            return panel;
        }

        // Non-exclusive panels never take a slot; they are entered alongside whatever holds their
        // layer.
        panel.Entered = true;
        SetTopLayerActive();        
        return panel;
	}

    public bool IsPanelHighestShown(UIPanel panel)
    {
        UIPanel topPanel = null;
        for (int i = 0; i < allPanels.Count; ++i)
        {
            UIPanel p = allPanels[i];
            if (p.Shown)
            {
                // The comparison is strict, so among shown panels on the same layer the earliest
                // registered one counts as top.
                if ((topPanel == null) || (p.Layer > topPanel.Layer))
                {
                    topPanel = p;
                }
            }
        }
        if (topPanel == null)
        {
            return false;//weirdness.  Probably the LoadingUI for some reason.  Let it close anyway!
        }
        return panel == topPanel;
    }

	public void TogglePanel(Type type)
	{
		UIPanel panel = FindPanel(type);
		if (!panel)
		{
			return;
		}

		// Entered decides the direction, so a panel that was entered but then hidden by a mask is
		// closed, not reopened.
		if (panel.Entered)
		{
			panel.Close();
		}
		else
		{
			panel.Open();
		}
	}

    public void ClosePanel<T>() where T : UIPanel
    {
        T panel = FindPanel<T>();
        if (panel != null)
        {
            panel.Close();
        }
    }

    public void CloseLayer(UIConfig.LayerNames layer)
    {
        int l = (int)layer;
        var panel = activePanels[l];
        if (panel != null)
        {
            
            // SetTopLayerActive below runs even when the layer was already empty.
            activePanels[l] = null;
            panel.Entered = false;
        }

        SetTopLayerActive();
    }

    public CanvasGroup GetRootCanvasGroup()
    {
        // The leading slash restricts the search to root-level objects; one is created if none
        // exists.
        var UIRootObj = GameObject.Find("/UIRoot");
        if (UIRootObj == null) UIRootObj = new GameObject("UIRoot");

        return UIRootObj.FindOrCreate<CanvasGroup>();
    }
}
