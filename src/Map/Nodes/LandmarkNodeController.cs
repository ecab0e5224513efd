/*
 * Drives a landmark tile's combo view from its server tile data. A landmark is drawn as infested
 * when its description is missing or locked. It is drawn as occupied when a character holds it,
 * with the alliance taken from whether that character is the player or a guildmate, and as open
 * otherwise. After its own updates it hands over to the base controller, which updates the
 * occupied-force and raid views fetched in base Awake. The display is refreshed on enable and on
 * each SetNode.
 */
using System;

using ServerData.Map.Nodes;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Map.Nodes {
    public class LandmarkNodeController : MapNodeController {
        private Landmark_ComboView comboView;

        public LandmarkNodeController() {
        }

        public LandmarkNode LandmarkNode {
            get {
                if (node == null || node.Node == null) {
                    return null;
                }
                return node.Node as LandmarkNode;
            }
        }

        /// <summary>
        /// The combo view must be fetched before base.Awake. base.Awake does not use it, but
        /// UpdateDisplay does, and UpdateDisplay can run as soon as a node is set.
        /// </summary>
        public override void Awake() {
            comboView = base.GetComponent<Landmark_ComboView>();
            base.Awake();
        }

        public override void UpdateDisplay() {
            if (LandmarkNode != null) {
                comboView.SetName(LandmarkNode.LandmarkName);
                ServerData.Landmark.Landmark descr = LandmarkNode.GetDescription();
                // A null description counts the same as a locked one, so both fall through to the
                // infested branch.
                if (descr != null && !descr.IsLocked) {
                    if (node.OccupyingCharacter != null) {
                        // SetState(OCCUPIED) runs before SetAlliance. The state call first draws
                        // the occupied mesh for the cached mode, and SetAlliance then redraws it,
                        // but only if the resulting mode differs from the cached one.
                        comboView.SetState(LandmarkState.OCCUPIED);
                        comboView.SetAvatarName(node.OccupyingCharacter.Name);
                        comboView.SetLevel(node.OccupyingCharacter.Level);
                        if (node.OccupyingCharacter.IsPlayer) {
                            comboView.SetAlliance(PlayerAlliance.PLAYER);
                        } else if (node.OccupyingCharacter.IsGuildmate) {
                            comboView.SetAlliance(PlayerAlliance.ALLY);
                        } else {
                            comboView.SetAlliance(PlayerAlliance.ENEMY);
                        }
                    } else {
                        comboView.SetAvatarName(string.Empty);
                        comboView.SetLevel(0);
                        // In Landmark_ComboView, NEUTRAL maps to the enemy mode and can swap in
                        // the enemy occupied mesh. Calling SetState(OPEN) afterwards replaces it
                        // with the neutral mesh, so this order must be kept.
                        comboView.SetAlliance(PlayerAlliance.NEUTRAL);
                        comboView.SetState(LandmarkState.OPEN);
                    }
                } else {
                    comboView.SetAvatarName(string.Empty);
                    comboView.SetLevel(0);
                    comboView.SetAlliance(PlayerAlliance.NEUTRAL);
                    comboView.SetState(LandmarkState.INFESTED);
                }
            }
            // Runs whether or not the node is a landmark, so the occupied-force and raid views are
            // always refreshed.
            base.UpdateDisplay();
        }

        private void OnEnable() {
            // Redraws from the current node each time the object is re-enabled.
            UpdateDisplay();
        }

    }
}
