using Map.Nodes;
using UnityEngine;

namespace SceneStateMachine
{
    /// <summary>
    /// Follows what the map view shows. Each frame model.viewingTile becomes the tile the map camera
    /// was sent to, and model.node acts on the node shown there.
    /// </summary>
    public class SceneStateMachine : SingletonMonoBehaviour<SceneStateMachine, CreateOnRequest>
    {
        public class Model
        {
            public WorldTile viewingTile;
            public NodeModel node;

            public Model()
            {
                node = new NodeModel(this);
            }
        }

        public class NodeModel
        {
            private readonly Model owner;

            public NodeModel(Model owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Selects the node object shown on the viewed tile, as a tap on it would. Returns false
            /// when no node is shown there.
            /// </summary>
            public bool SelectCurrentlyViewedNode()
            {
                return NodeObjectManager.instance.TrySelectNode(owner.viewingTile);
            }
        }

        public Model model = new Model();

        /// <summary>
        /// MapCamera.Goto puts the camera rig at the tile's position plus CameraOffset, so taking the
        /// offset off again gives the tile.
        /// </summary>
        private void Update()
        {
            MapCamera mapCamera = MapCamera.Instance;
            if (mapCamera != null)
            {
                model.viewingTile = new WorldTile(mapCamera.transform.parent.position - mapCamera.CameraOffset());
            }
        }
    }
}
