/*
 * Fills one survivor talent slot for a given rarity. A found talent shows its icon and short text.
 * A rarity above the survivor's own shows the locked group. In any other case the groups are left
 * as they were.
 */
using UnityEngine;
using TMPro;

public class TalentDisplay : MonoBehaviour
{
    [Header("Talent Data")]
    public WebSprite chosenTalentIcon;
    public TextMeshProUGUI chosenTalentDesc;
    public GameObject       chosenGroup;

    public GameObject       lockedGroup;
    
    public UIButton chooseButton;

    public void Set(SurvivorBase survivor, int rarity)
    {
    	Talent talent = survivor.TalentForRarity(rarity);
    	if (talent != null)
    	{
    		chosenGroup.SetActive(true);
    		lockedGroup.SetActive(false);
    		chosenTalentDesc.gameObject.SetActive(true);
            chosenTalentIcon.ImageRef = talent.icon;
            chosenTalentDesc.text = talent.ShortString();
    	}
    	else if (survivor.rarity < rarity)
        {
    		chosenGroup.SetActive(false);
    		lockedGroup.SetActive(true);
    		chosenTalentDesc.gameObject.SetActive(false);
        }    
    }
}
