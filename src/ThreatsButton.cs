/*
 * Threat button that HudFooter shows while a raid is incoming; SetState picks its icon by whether
 * the raid targets a player base node, and clicking it opens the incoming march details.
 */
using UnityEngine;
using ServerData.Map.Nodes;
using UnityEngine.UI;

public class ThreatsButton : MonoBehaviour
{
    public Button btn;
    public WebSprite stateIcon;

    private static readonly ImageRef BASE_THREAT_ICON = new ImageRef("s3_msdf_incomingAttack", "s3_msdf_icons_info");
    private static readonly ImageRef RESOURCE_THREAT_ICON = new ImageRef("s3_msdf_incomingAttack", "s3_msdf_icons_info");

    private RaidingPartyPublic _party;

    // Use this for initialization
    private void Start()
    {
        if (btn != null)
        {
            btn.onClick.AddListener(MarchDetailsPanel.OpenForIncoming);
        }
    }

    private void OnDestroy()
    {
    }

    public void Set(RaidingPartyPublic party)
    {
        _party = party;
        SetState();
    }

    private void SetState()
    {
        // A target tile whose node is missing or is not a Character node gets the resource icon.
        INodeData node = NodeDataManager.instance.GetNode(_party.TargetTile);
        if (node != null && node.NodeType == NodeType.Character)
        {
            stateIcon.ImageRef = BASE_THREAT_ICON;
        }
        else
        {
            stateIcon.ImageRef = RESOURCE_THREAT_ICON;
        }
    }
}
