/*
 * Represents one troop slot that is either filled or empty and switches between two child groups
 * to match. It exposes the slotted survivor's power, load, health and march speed, each returning
 * zero when the slot is empty. SetTroop is the single entry point for filling or clearing the
 * slot, and Reset also clears the selected flag. SetButtons wires both the filled and the empty
 * button to one callback that receives this slot, so the caller decides what a click means.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

using TalreRia;

using UI.Survivors;

public class TroopSlotDisplay : MonoBehaviour
{
    public enum Type
    {
        Invalid,
        Survivor,
        Council
    }

    /// <summary>
    /// Slot kind assigned from outside, Invalid by default; IsSurvivor and IsCouncil only read it
    /// and nothing here changes it.
    /// </summary>
    public Type type = Type.Invalid;

    [Header("Survivor Data")]
    public GameObject slottedGroup;
    public WebSprite portrait;
    public TextMeshProUGUI levelTxt;
    public Button slottedSelectBtn;
    public GameObject removeIcon;
    public SurvivorRarityDisplay rarityDisplay;

    [Header("Empty Data")]
    public GameObject emptyGroup;
    public Button emptySelectBtn;

    public bool isSelected = false;

    [HideInInspector]
    public SurvivorBase troop = null;

    public SurvivorBase Troop() { return troop; }

    public bool IsSurvivor { get { return type == Type.Survivor; } }
    public bool IsCouncil { get { return type == Type.Council; } }

    /// <summary>
    /// Emptiness is judged only by the troop reference, not by which child group is active.
    /// </summary>
    public bool Empty { get { return troop == null; } }
    public bool Occupied { get { return !Empty; } }

    public void SetSelected(bool value)
    {
        isSelected = value;
    }

    public bool Selected() { return isSelected; }

    void ToggleGroups(bool empty)
    {
        slottedGroup.SetActive(!empty);
        emptyGroup.SetActive(empty);
    }

    public void SetTroop(SurvivorBase troop)
    {
        this.troop = troop;

        if (ReferenceEquals(null, troop))
        {
            ToggleGroups(true);
            Cleanup();
        }
        else
        {
            ToggleGroups(false);
            Populate(troop);
        }
    }

    public void Reset()
    {
        SetSelected(false);
        SetTroop(null);
    }

    public void OnSetFocus()
    {
        SetSelected(true);
    }

    public int Power
    {
        get
        {
            if (troop == null) 
                return 0;
            
            return troop.PowerLevel;
        }
    }

    public int Load
    {
        get
        {
            if (troop == null)
                return 0;

            // The int cast truncates the stat value toward zero, so 12.9 becomes 12.
            return (int)troop.GetStat(SurvivorBase.Stat.Load).value;
        }
    }

    public int Health
    {
        get
        {
            if (troop == null)
                return 0;

            return (int)troop.GetStat(SurvivorBase.Stat.Health).value;
        }
    }

    public float MarchSpeed
    {
        get
        {
            if (troop == null)
                return 0;

            return (float)troop.GetStat(SurvivorBase.Stat.MarchSpeed).value;
        }
    }

    /// <summary>
    /// AddListener appends, so each call adds another invocation of the callback per click.
    /// </summary>
    public void SetButtons(Action<TroopSlotDisplay> action)
    {
        slottedSelectBtn.onClick.AddListener(() => { action(this); });
        emptySelectBtn.onClick.AddListener(() => { action(this); });
    }

    void Cleanup()
    {
        portrait.ImageRef = null;
        troop = null;
    }

    void Populate(SurvivorBase troop)
    {
        portrait.ImageRef = troop.portrait;
        rarityDisplay.ShowRarity(troop.Rarity(), troop.Clazz());

        levelTxt.text = troop.Level.ToString();
    }
}
