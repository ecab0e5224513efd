using System;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

public class UIButtonToggleGroup : UIBehaviour
{
    [SerializeField]
    private bool m_AllowSwitchOff;

    public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

    // handle of all toggles part of this group
    private List<UIButton> m_Toggles = new List<UIButton>();

    public System.Action<UIButton> OnToggleChange;

    protected UIButtonToggleGroup()
    {}

    /// <summary>
    /// Throws an ArgumentException for a null toggle, one that does not act as a toggle, or one
    /// never registered here.
    /// </summary>
    private void ValidateToggleIsInGroup(UIButton toggle)
    {
        if (toggle == null || !toggle.actsLikeToggle || !m_Toggles.Contains(toggle))
        {
            throw new System.ArgumentException(string.Format("UIButton {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
        }
    }

    // Is the any toggle on?
    public bool AnyTogglesOn()
    {
        return m_Toggles.Find(x => x.toggleIsOn) != null;
    }
    
    // Returns the toggles in this group that are on.
    public IEnumerable<UIButton> ActiveToggles()
    {
        return m_Toggles.Where(x => x.toggleIsOn);
    }

    // Switch all toggles off.
    public void SetAllTogglesOff()
    {
        // Switch-off is forced on only for the loop, then the caller's setting is restored.
        bool oldAllowSwitchOff = m_AllowSwitchOff;
        m_AllowSwitchOff = true;

        for (var i = 0; i < m_Toggles.Count; i++)
            m_Toggles[i].toggleIsOn = false;

        m_AllowSwitchOff = oldAllowSwitchOff;
    }

    /// <summary>
    /// Notify the group that the given toggle is about to become on.
    /// </summary>
    public void NotifyToggleOn(UIButton toggle)
    {
        ValidateToggleIsInGroup(toggle);

        // disable all other toggles in the group
        for (var i = 0; i < m_Toggles.Count; i++)
        {
            // The toggle being turned on is skipped; only the others in the group are forced off.
            if (m_Toggles[i] == toggle)
                continue;

            m_Toggles[i].toggleIsOn = false;
		}
	}

	public void UnregisterToggle(UIButton toggle)
	{
		// Unknown toggles are ignored.
		if (m_Toggles.Contains(toggle))
			m_Toggles.Remove(toggle);
	}

	public void RegisterToggle(UIButton toggle)
	{
		// Duplicates are ignored, so registering the same toggle twice keeps one entry.
		if (!m_Toggles.Contains(toggle))
			m_Toggles.Add(toggle);
	}
}
