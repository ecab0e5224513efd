/*
 * Defines a building whose current level sets how many survivors can be owned and their maximum
 * level, both read from level effects and truncated to int. Its building action opens the
 * survivors roster panel.
 */
using static JsonSerializable;


public class SurvivorManagement : Building
{
	public int MaxOwnedSurvivors
    {
        get
        {
            return (int)CurrentDescLevel().GetEffect("max_owned_survivors", 1);
        }
    }

    public int SurvivorMaxLevel
    {
        get
        {
            return (int)CurrentDescLevel().GetEffect("survivor_max_level", 1);
        }
    }

    public override UnityEngine.Events.UnityAction GetBuildingAction()
    {
        return SurvivorsRosterPanel.View;
    }

    public override bool HasBuildingAction()
    {
        return true;
    }
}
