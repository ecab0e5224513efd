/*
 * A building for the council. Its action opens the council roster, and its maximum council level
 * is read from the current level's "council_max_level" effect, with 0 passed as the default.
 */
using Core.Utility.GameEvents;
using UnityEngine.Events;

public class CouncilManagement : Building 
{
	public int CouncilMaxLevel()
	{
		return (int) CurrentDescLevel().GetEffect("council_max_level", 0);
	}
	
	public override UnityEngine.Events.UnityAction GetBuildingAction() 
	{
		return CouncilMemberRosterPanel.View;
	}

	public override bool HasBuildingAction() 
	{
		return true;
	}

	public override int GetBuildingNotifications()
	{
		int numNotifications = 0;
		// Entries that are not Council are skipped. Each member adds at most two: one for a
		// level-up or claim, and one for a claimable story or an unread current chapter.
		foreach(var survivor in Character.Instance.council)
		{
			var councilMember = survivor as Council;
			if (councilMember == null) continue;
			
			// Council Member level progress
			if(councilMember.CanLevelUpOrClaim()) numNotifications++;
			
			// Council member story progress
			if(councilMember.HasCouncilStoryChain())
			{
				if(councilMember.CouncilStory.IsClaimable() || !councilMember.CouncilStory.CurrentChapter.IsRead()) numNotifications++;
			}
		}
		return numNotifications;
	}
}
