/*
 * Writes a mission level into a label as "Lvl " followed by the number.
 */
using UnityEngine;
using TMPro;

namespace Map.Nodes {
	public class MissionNodeView : MonoBehaviour, IMissionNodeView {
		public TMP_Text Level;

		public void SetLevel(int level) {
			Level.text = string.Format("Lvl {0}", level.ToString());
		}
	}
}
