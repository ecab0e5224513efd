/*
 * Building whose action, always offered, navigates to the recruit panel.
 */
using UnityEngine.Events;

public class IntelRecruitment : Building 
{
	public override UnityAction GetBuildingAction() 
	{
		return LaunchRecruitSurvivorsPanel;
	}

	private void LaunchRecruitSurvivorsPanel()
	{
		UIMgr.Instance.GotoPanel(typeof(RecruitPanel));
	}
	
	public override bool HasBuildingAction() 
	{
		return true;
	}
}
