/*
 * Shows one stat slot per challenge requirement, filling the slots in order and hiding any spare
 * ones, then activates the view.
 */
using System;
using System.Collections.Generic;
using ServerData.GameData;
using UnityEngine;

public class MissionChallengeView : MonoBehaviour
{
	public StatItem[] StatItemDisplays;

	public void ShowChallenge(List<ChallengeDescription.ChallengeRequirement> requirements, bool showValues = false)
	{
		// Requirements beyond the number of slots are not shown. With 5 slots and 3 requirements,
		// slots 0–2 are filled and slots 3–4 are hidden.
		for(int i = 0; i < StatItemDisplays.Length; i++)
		{
			if(i < requirements.Count)
			{
				StatItemDisplays[i].gameObject.SetActive(true);
				if(showValues)
				{
					// With showValues, each stat is shown with a value of 0 rather than an empty
					// stat.
					StatItemDisplays[i].SetStatIconNameWithTypeValue(requirements[i].Stat, 0);
				}
				else
				{
					StatItemDisplays[i].SetStatIconNameWithEmptyStatAndType(requirements[i].Stat);
				}
			}
			else
			{
				StatItemDisplays[i].gameObject.SetActive(false);
			}
		}

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
