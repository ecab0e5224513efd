/*
 * Fills a map-node details panel from an INodeData. Position and level text are optional. The
 * title, and which of the resource and power groups is visible, depend on the node type. SetData
 * stores the node and refreshes the display at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;

public class NodeDetailsDisplay : MonoBehaviour {
	public TextMeshProUGUI positionText;
	public TextMeshProUGUI lvlTxt;
	public TextMeshProUGUI nodeTitleTxt;

	public GameObject rssGroup;

	public GameObject powerGroup;
	public TextMeshProUGUI powerValue;

	private INodeData _node;

	public void SetData(INodeData node) {
		_node = node;

		UpdateDisplay();
	}

	private void UpdateDisplay() {
		// positionText and lvlTxt may be unassigned and are null-checked, while the other fields
		// are used directly.
		if (positionText != null) {
			positionText.text = LanguageManager.Get("NodeDetailsPosition", _node.Tile.x.ToString(), _node.Tile.y.ToString());
		}

		if (_node.NodeType == ServerData.Map.Nodes.NodeType.Resource) {
			rssGroup.SetActive(true);
			powerGroup.SetActive(false);

			nodeTitleTxt.text = "Abandoned Cache";

		} else if (_node.NodeType == ServerData.Map.Nodes.NodeType.Character) {
			rssGroup.SetActive(false);
			powerGroup.SetActive(true);

			// The cast relies on NodeType matching the concrete class; a mismatch would throw
			// InvalidCastException.
			CharacterNode characterNode = (CharacterNode)_node;
			CharacterData character = CharacterDataManager.instance.GetCharacter(characterNode.CharacterId);
			if (character != null) {
				nodeTitleTxt.text = character.Name;
				powerValue.text = character.Power.ToString();
			} else {
				// Blanking keeps a missing character from showing the previous node's name and
				// power.
				nodeTitleTxt.text = string.Empty;
				powerValue.text = string.Empty;
			}

		} else if (_node.NodeType == ServerData.Map.Nodes.NodeType.Landmark) {
			rssGroup.SetActive(false);
			powerGroup.SetActive(false);

			LandmarkNode landmarkNode = (LandmarkNode)_node;
			nodeTitleTxt.text = landmarkNode.LandmarkName;

		} else if (_node.NodeType == ServerData.Map.Nodes.NodeType.Mission) {
			// Mission nodes set only the title; both groups keep their current active state. Other
			// node types update only position and level.
			MissionNode landmarkNode = (MissionNode)_node;
			ServerData.GameData.MissionDescription missionDescription = landmarkNode.MissionDescription;
			nodeTitleTxt.text = missionDescription.Name;
		}

		if (lvlTxt != null) {
			lvlTxt.text = LanguageManager.Get("NodeDetailsLevel", _node.Level.ToString());
		}
	}
}
