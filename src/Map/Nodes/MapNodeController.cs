/*
 * Base controller for a map tile. It holds the tile's server data, fetches its view components
 * from the same GameObject in Awake, and redraws them whenever SetNode stores new data. Subclasses
 * override UpdateDisplay and often Awake to use their own combo views.
 */
using ServerData.Map.Tiles;
using ServerData.Map.Nodes;

using UnityEngine;

namespace Map.Nodes {
    public class MapNodeController : MonoBehaviour, IMapNode {

        public MapNodeController() {
        }

        public TileData node {
            get;
            set;
        }

        protected IOccupiedForceView OccupiedForceView { get; set; }

        protected IRaidingPartiesView RaidingPartiesView { get; set; }

        /// <summary>
        /// Subclasses that override Awake without calling this must not reach the base
        /// UpdateDisplay, because it uses both views without null checks.
        /// </summary>
        public virtual void Awake() {
            OccupiedForceView = this.GetComponent(typeof(IOccupiedForceView)) as IOccupiedForceView;
            RaidingPartiesView = this.GetComponent(typeof(IRaidingPartiesView)) as IRaidingPartiesView;
        }

        public virtual void SetNode(TileData mapnode) {
            this.node = mapnode;
            // Storing comes before the redraw, so UpdateDisplay and any override read the new
            // tile.
            this.UpdateDisplay();
        }

        public virtual void UpdateDisplay() {
            // The force icon and raid count only show while the tile is being scavenged.
            // Otherwise, and when there is no tile, the state is NONE with a count of 0.
            if (node != null && node.IsBeingScavenged) {
                if (node.IsOccupiedByPlayer) {
                    OccupiedForceView.SetState(OccupiedForce.PLAYER);
                } else if (node.IsOccupiedByGuildmate) {
                    OccupiedForceView.SetState(OccupiedForce.ALLY);
                } else {
                    OccupiedForceView.SetState(OccupiedForce.ENEMY);
                }
                // Only enemy incoming parties are counted here.
                RaidingPartiesView.SetRaidCounter(node.GetNumberOfEnemyIncomingRaidingParties());
            } else {
                OccupiedForceView.SetState(OccupiedForce.NONE);
                RaidingPartiesView.SetRaidCounter(0);
            }
        }
    }
}
