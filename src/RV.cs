/*
 * Defines a building that owns a Plattle of plots and reads raiding-party and council limits from
 * its current level's effects, passing 1 as the second argument of each GetEffect call. Serialize
 * runs the base building data first and then the plot data on the same serializer. Its building
 * action opens the fortifications panel for the current character.
 */
using static JsonSerializable;

using AlvaTra;

using UI.Utility.Popups;
using UI.Utility.Popups.Concrete;

using ServerData.Buildings;

public class RV : Building, IPlattleOwner
{
    private Plattle plattle = new Plattle();
    public Plattle Plattle
    {
        get { return plattle; }
    }

    public override void Serialize(IStreamSerializer s)
    {
        base.Serialize(s);
        Plattle.Serialize(s);
    }
    public float RaidingPartyCount
    {
        get
        {
            return CurrentDescLevel().GetEffect("raiding_party_count", 1);
        }
    }
    public float RaidingPartyPowerCap
    {
        get
        {
            return CurrentDescLevel().GetEffect("raiding_power_party_cap", 1);
        }
    }
    public float CouncilMaxLevel
    {
        get
        {
            return CurrentDescLevel().GetEffect("council_max_level", 1);
        }
    }
    public float BaseCharacterLevel
    {
        get
        {
            return CurrentDescLevel().GetEffect("base_character_level", 1);
        }
    }

    public override UnityEngine.Events.UnityAction GetBuildingAction()
    {
        return LaunchFortificationsUI;
    }

    private void LaunchFortificationsUI()
    {
        FortificationsPanel.View(Character.Instance.fortifications);
    }

    /// <summary>
    /// Returns true in every state, so the fortifications action is always offered.
    /// </summary>
    public override bool HasBuildingAction()
    {
        return true;
    }
    
}
