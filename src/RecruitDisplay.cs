/*
 * Fills survivor UI fields from a Survivor. Set cleans up any previous survivor, stores the new
 * one and calls Populate, which writes only the fields that are assigned. Cleanup clears the
 * portrait reference and the stored survivor, and it also runs when the object is destroyed.
 */
using TMPro;
using UI.Survivors;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// handles the business of actually populating survivor info
/// </summary>
public class RecruitDisplay : MonoBehaviour, VirtualList.IViewFor<Survivor>
{
	[Header("Survivor Data")]
	public WebSprite portrait;
	public TextMeshProUGUI nameTxt;
	public TextMeshProUGUI classNameTxt;
	public SurvivorRarityDisplay rarity;
	public TextMeshProUGUI levelTxt;
	
	
	[Header("Displays")]
	public UI.Buffs.BuffDisplay talentDisplay;
	public SurvivorStatsDisplay statsDisplay;
	public TextMeshProUGUI flavorTxt;
	public TextMeshProUGUI storyTxt;
	private Survivor _survivor;

	private void OnDestroy()
	{
		Cleanup();
	}

	public void Cleanup()
	{
		// With no stored survivor this does nothing, so a repeated call is harmless.
		if (_survivor != null)
		{
			if (this.portrait != null)
			{
				this.portrait.ImageRef = null;
			}
			_survivor = null;
		}
	}

	public void Set(Survivor survivor)
	{
		if (_survivor != null)
		{
			this.Cleanup();
		}
		this._survivor = survivor;
		Populate();
	}

	/// <summary>
	/// Reads _survivor without a null check, so Set must run first.
	/// </summary>
	public void Populate()
	{
		if (this.portrait != null)
		{
			this.portrait.ImageRef = _survivor.portrait;
		}
		if (nameTxt != null)
		{
			nameTxt.text = _survivor.name;
		}
		if (classNameTxt != null)
		{
			classNameTxt.text = _survivor.templateName;
		}
		if (rarity != null)
		{
			rarity.ShowRarity(_survivor.Rarity(), _survivor.Clazz());
		}
		if (levelTxt != null)
		{
			levelTxt.text = _survivor.Level.ToString();
		}
		if (statsDisplay)
		{
			statsDisplay.ShowStats(_survivor.GetSecondaryStats());
		}
		// Shows only the first talent, and only when the list is not empty.
		if (talentDisplay && _survivor.talents.Count > 0)
		{
			talentDisplay.ShowBuff(_survivor.talents[0]);
		}
		if (flavorTxt)
		{
			flavorTxt.text = _survivor.flavor;
		}
		if (storyTxt)
		{
			storyTxt.text = _survivor.story;
		}
	}
}
