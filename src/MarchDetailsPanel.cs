/*
 * Lists the player's incoming raids. OpenForIncoming wires the escape button, sets the header,
 * fills the list and subscribes to threat changes before opening. OnExit undoes each of those
 * steps and clears the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VirtualList;

public class MarchDetailsPanel : UIPanel
{
    public Button closeBtn;
    public TextMeshProUGUI headerTxt;

    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Popup; }
    }
      
    public GameObject incomingGroup;
    
	[Header("incoming group")]
	public VirtualList.AbstractVirtualList incomingList;
    
    /// <summary>
    /// The escape listener and the threat subscription added here are removed in OnExit, so each
    /// call needs a matching exit.
    /// </summary>
    public static void OpenForIncoming() {
        var marchDetails = UIMgr.Instance.FindPanel<MarchDetailsPanel>();
        marchDetails.EscapeButton.onClick.AddListener(() => marchDetails.Close());
        marchDetails.headerTxt.text = "Threatening Raids";
        marchDetails.DisplayMyIncomingAttacks();
        Character.Instance.ThreatsChanged += marchDetails.DisplayMyIncomingAttacks;
        marchDetails.Open();
    }
    
    protected override void OnEnter()
    {      
        base.OnEnter();
    }
        
    protected override void OnExit()
    {
        base.OnExit();
        
        EscapeButton.onClick.RemoveAllListeners();
        Character.Instance.ThreatsChanged -= DisplayMyIncomingAttacks;
        if (incomingList != null) {
            incomingList.Clear();
        }
    }
    
    private void DisplayMyIncomingAttacks () {

	    // With no threats the group is hidden and the list cleared.
	    if (Character.Instance.threats.Count > 0) {
		    incomingGroup.gameObject.SetActive(true);
            // Rebuilds the list from the live threats collection on every change, with one
            // RaidingPartyDisplay per raiding party.
            incomingList.SetSource(new VirtualList.SimpleSource<RaidingPartyPublic, RaidingPartyDisplay>(Character.Instance.threats));
        } else {
            incomingList.Clear();
            incomingGroup.gameObject.SetActive(false);
        }
    }

}
