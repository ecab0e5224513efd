/*
 * Drives an infested cache tile's display from its tile data. It writes the cache level to the
 * cache view and shows the incoming raid count only while the tile is occupied.
 */
using System;

using ServerData.Map.Nodes;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Map.Nodes {
    public class InfestedCacheNodeController : MapNodeController {

        public InfestedCacheNodeController() {
        }

        private IInfestedCacheNodeView View { get; set; }

        public InfestedCacheNode InfestedCacheNode {
            get {
                if (node == null || node.Node == null) {
                    return null;
                }
                return node.Node as InfestedCacheNode;
            }
        }

        /// <summary>
        /// Base Awake is not called, so OccupiedForceView stays unset. RaidingPartiesView is
        /// fetched here directly, and UpdateDisplay below only uses the two views set here.
        /// </summary>
        public override void Awake() {
            View = GetComponent(typeof(IInfestedCacheNodeView)) as IInfestedCacheNodeView;
            RaidingPartiesView = GetComponent(typeof(IRaidingPartiesView)) as IRaidingPartiesView;
        }

        public override void UpdateDisplay() {
            if (InfestedCacheNode != null) {
                View.SetLevel(InfestedCacheNode.Level);
            }
            // An unoccupied tile, or no tile at all, gets a count of 0, so a stale counter is
            // cleared.
            if (node != null && node.IsOccupied) {
                RaidingPartiesView.SetRaidCounter(node.GetNumberOfIncomingRaidingParties());
            } else {
                RaidingPartiesView.SetRaidCounter(0);
            }
        }
    }
}
