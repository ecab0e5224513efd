/*
 * Ties a map object to its world tile, an optional squad controller and flag markers. Init stores
 * the tile and, when a controller is set, registers a list node with FastPollableManager, so each
 * poll calls OnUpdate, which forwards to the controller. ClearAll cleans up the controller,
 * removes that node and removes any flags. SetFlag gets one flag per position from the FlagManager
 * singleton, and ClearFlags returns them by instance and id.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerBase : MonoBehaviour, FastPollableManager.IPollableUpdate {
    private LinkedListNode<FastPollableManager.IPollableUpdate> updateNode;

    /// <summary>
    /// The node is made once so the same instance can be both registered and unregistered.
    /// </summary>
    void Awake() {
        updateNode = new LinkedListNode<FastPollableManager.IPollableUpdate>(this);
    }

    [System.Serializable]
    public class FlagPositions {
        public Transform position = null;
        public GameObject instance { get; set; }
        public int id { get; set; }
    }

    public WorldTile loc { get; private set; }
    public MapSquadController controller;

    public FlagPositions[] flagPositions = new FlagPositions[1];
    public Transform[] guardPosts;

    private bool hasFlag = false;

    public void SetTileData(ServerData.Map.Tiles.TileData tileData) {
        if (hasFlag && tileData.OccupyingCharacter != null) {
            // Only refreshes flags already shown, and only when the tile has an occupying
            // character; the text is picked at random between two strings.
            SetFlag((Random.Range(0f, 1f) > 0.5 ? "foo" : "bar"), tileData.OccupyingCharacter.FlagData);
        }
    }

    public void ClearAll() {
        if (controller != null) {
            controller.Cleanup();
            FastPollableManager.Unregister(updateNode);
        }

        ClearFlags();
    }

    public void ClearFlags() {
        if (!hasFlag) {
            return;
        }

        // Cleared before removal, so repeated calls return at once.
        hasFlag = false;

        if (flagPositions != null && SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.exists) {
            var flagMan = SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.instance;
            for (int i = 0; i < flagPositions.Length; i++) {
                var fp = flagPositions[i];
                var go = fp.instance;
                if (go != null) {
                    flagMan.RemoveFlag(go, fp.id);
                    fp.instance = null;
                }
            }
        }
    }

    public void SetFlag(string text, ServerData.Map.Characters.FlagData flagData) {

        // Without an existing FlagManager nothing changes, not even flags already placed.
        if (!SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.exists) {
            return;
        }

        ClearFlags();

        // Guarantees at least one slot; a slot without a position transform places its flag at
        // this object's position.
        if (flagPositions == null || flagPositions.Length == 0) {
            flagPositions = new FlagPositions[1];
            flagPositions[0] = new FlagPositions();
        }

        for (int i = 0; i < flagPositions.Length; i++) {
            int id;
            var go = SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.instance.GetFlag(text, flagData, out id);

            if (flagPositions[i].position == null) {
                go.transform.position = this.transform.position;
            } else {
                go.transform.position = flagPositions[i].position.position;
            }

            flagPositions[i].instance = go;
            // The id is kept so ClearFlags can pass it to RemoveFlag together with the instance.
            flagPositions[i].id = id;
            hasFlag = true;
        }
    }

    public void Init(WorldTile tile) {
        loc = tile;

        if (controller != null) {
            FastPollableManager.Register(updateNode);
            controller.Init(tile, 0, 0, guardPosts);
            controller.stationary = true;
        }
    }

    public void OnUpdate() {
        controller.DoUpdate();
    }
}
