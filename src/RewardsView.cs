/*
 * Lists rewards in a content panel by reusing ItemDisplay instances, creating new ones only when
 * the pool is too small. A reward whose Symbol was already shown in the same call is skipped, so
 * each symbol appears once. Unused instances are hidden and the view is activated.
 */
using System.Collections.Generic;
using ServerData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardsView : MonoBehaviour
{
	public TMP_Text TitleText;
	public ItemDisplay ItemDisplayPrefab;
	public RectTransform ContentPanel;

	/// <summary>
	/// Pool of created displays; it only grows, and entries left over are hidden.
	/// </summary>
	List<ItemDisplay> ItemDisplayInstances = new List<ItemDisplay>();
	/// <summary>
	/// Symbols shown during the current ShowRewards call. It is cleared at the end, so duplicates
	/// are removed only within one call.
	/// </summary>
	List<string> ActiveItems = new List<string>();

	public void ShowRewards(string title, List<Reward> rewards)
	{
		TitleText.text = title;
		ShowRewards(rewards);
	}

	public void ShowRewards(List<Reward> rewards, bool showQuantitySign = false, float animationStart = 0)
	{
		// index counts the displays filled so far. It is kept separate from i because skipped
		// duplicates use no display.
		int index = 0;
		for(int i = 0; i < rewards.Count; i++)
		{
			if(!ActiveItems.Contains(rewards[i].Symbol))
			{
				if(index >= ItemDisplayInstances.Count)
				{
					ItemDisplay instance = Instantiate(ItemDisplayPrefab.gameObject).GetComponent<ItemDisplay>();

					ItemDisplayInstances.Add(instance);

					// This code is work for only MissionCompletePanel at this moment
					if(animationStart > 0)
					{
						// The delay grows with the reward's list position at 0.3 per step, so the
						// third reward (i = 2) gets 0.9. It uses i, so skipped duplicates still
						// advance it.
						ItemSelfAnimation selfAnimation = instance.gameObject.GetComponent<ItemSelfAnimation>();
						// if it's missing animation scripts then just skip
						if(selfAnimation != null)
							selfAnimation.DoItemShowUpAnimation(0.3f * (i + 1), animationStart);
					}

					// worldPositionStays is false, so the item keeps its local position, rotation
					// and scale under the panel.
					instance.transform.SetParent(ContentPanel, false);
					instance.SetWithReward(rewards[i], showQuantitySign);
					ActiveItems.Add(rewards[i].Symbol);
				}
				else
				{
					// This code is work for only MissionCompletePanel at this moment
					if(animationStart > 0)
					{
						ItemSelfAnimation selfAnimation = ItemDisplayInstances[index].gameObject.GetComponent<ItemSelfAnimation>();
						// if it's missing animation scripts then just skip
						if(selfAnimation != null)
							selfAnimation.DoItemShowUpAnimation(0.3f * (i + 1), animationStart);
					}

					ItemDisplayInstances[index].SetWithReward(rewards[i], showQuantitySign);
					ItemDisplayInstances[index].gameObject.SetActive(true);
					ActiveItems.Add(rewards[i].Symbol);
				}
				index++;
			}
		}

		// Hides pooled displays past the filled ones. With 5 pooled and 3 filled, entries 3 and 4
		// are hidden.
		for(; index < ItemDisplayInstances.Count; index++)
		{
			ItemDisplayInstances[index].gameObject.SetActive(false);
		}
		ActiveItems.Clear();
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
