using System;
using ServerData.Map.Nodes;
using UI;
using UnityEngine;
using Core.Utility.GameEvents;

namespace Map.CameraBehaviours
{
    /// <summary>
    /// Centres the camera on the nearest node that matches a filter. Short distances are lerped,
    /// and longer ones use an instant fade.
    /// </summary>
    [RequireComponent(typeof(MapCamera))]
    public class MapCameraTeleporter : AbstractCameraTeleporter
    {
        private Character _Character;
        private MapCamera _MapCamera;

        private static readonly LanguageManager.Key NO_NODE_FOUND_WARNING = "NodeNotFoundWarningTxt";

        private static AlvaTra.UI.Scripts.HUD.HudFloatyMessage _floatyMessage; 

        private void Awake()
        {
            // Character.Instance must already exist when this Awake runs.
            _Character = Character.Instance;
            _MapCamera = GetComponent<MapCamera>();

            _floatyMessage = new AlvaTra.UI.Scripts.HUD.HudFloatyMessage
            {
                floatyMessage = NO_NODE_FOUND_WARNING.Resolved
            };
        }

        /// <summary>
        /// Given an event, attempts to build and execute a camera teleport that will center the camera on
        /// the targeted map object requested by the event.
        /// </summary>
        /// <param name="viewEvent">The event containing information on the targeted map object to go to</param>
        public void BuildTeleportParamsForMapAndGoTo(GameViewEvent viewEvent)
        {
            //attempt to construct camera teleport params
            if (viewEvent.NodeFilter == null)
            {
                // Without a filter nothing happens, and no warning is shown.
                return;
            }

            CameraTeleportParams teleportParams = null;

            //attempt to find the closest node matching the criteria

            INodeData closestNode;

            // The search is made around the camera, not around the player's base.
            bool closestNodeFound = TryGetNodeNearCamera(viewEvent.NodeFilter, out closestNode);

            if (closestNodeFound)
            {
                teleportParams = CreateTeleportParamsForNode(closestNode, viewEvent);
                GoTo(teleportParams);
                return;
            }

            // No matching node was found. The field is static, so one warning instance, resolved
            // at the latest Awake, is shared by all teleporters.
            GameEventManager.Raise(_floatyMessage);
        }

        /// <summary>
        /// Given the data of the targeted node, and the GameViewEvent defining what kind of teleport is needed
        /// build a CameraTeleportParams instance defining the specifics of the desired teleport
        /// </summary>
        /// <param name="nodeData">The targeted node to center on</param>
        /// <param name="viewEvent">The event defining the desired type of centering</param>
        private CameraTeleportParams CreateTeleportParamsForNode(INodeData nodeData, GameViewEvent viewEvent)
        {
            Vector3 destination = nodeData.Tile.ToWorldPosition();

            // Lerp is used only when CameraTeleportSettings considers the target within range of
            // the current position. Otherwise the camera fades and jumps.
            CameraTeleportType teleportType = CameraTeleportSettings.IsWithinLerpTeleportRange(transform.position, destination)
                ? CameraTeleportType.Lerp
                : CameraTeleportType.Instant;

            CameraTeleportParams teleportParams = new CameraTeleportParams
            {
                TeleportTarget = nodeData.Tile.ToWorldPosition(),
                TeleportType = teleportType,
                OnCompleteCallback = null,
                Delay = viewEvent.GetDelay()
            };

            return teleportParams;
        }

        /// <summary>
        /// Searches outward from the character's world tile instead of the camera position.
        /// </summary>
        private bool TryGetNodeNearBase(NodeDataManager.NodeFilter nodeFilter, out INodeData nodeData)
        {
            NodeDataManager manager = NodeDataManager.instance;

            nodeData = manager.ClosestNode(_Character.worldTile, nodeFilter);
            return nodeData != null;
        }

        private bool TryGetNodeNearCamera(NodeDataManager.NodeFilter nodeFilter, out INodeData nodeData)
        {
            NodeDataManager manager = NodeDataManager.instance;

            nodeData = manager.ClosestNodeNearCamera(nodeFilter);
            return nodeData != null;
        }

        protected override void GoToLerp(Vector3 vec, Action onCompleteCallback)
        {
            // The lerp duration depends on the destination, as reported by CameraTeleportSettings.
            StartCoroutine(_MapCamera.GoToLerp(vec, CameraTeleportSettings.GetRangeDuration(vec), 0.5f, onCompleteCallback));
        }

        protected override void GoToInstant(Vector3 vec, Action onCompleteCallback)
        {
            StartCoroutine(_MapCamera.GoToInstantFade(vec, onCompleteCallback));
        }
    }
}
