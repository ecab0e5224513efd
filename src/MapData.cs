/*
 * Client-side root of map data, registered under the "map" net message and reached through a
 * lazily fetched singleton. Each Serialize pass reads the map id, then hands the same stream to
 * the node, raiding-party and character managers in that order. It raises OnMapChanged only after
 * all three have run, so subscribers see a fully updated map. Lookups delegate to NodeDataManager.
 */
using System.Collections.Generic;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;
using ServerData.Map.Characters;
using UnityEngine;

/// <summary>
/// MapRoot is the root of all map data exposed to our Client
/// </summary>
[NetMsg.NetMsgRegister("map")]
public class MapData : NetMsg.RootObject, JsonSerializable.ISerializable
{
    private static MapData sInstance = null;
    public static MapData Instance
    {
        get
        {
            // The first access fetches the registered instance; later accesses reuse the cached
            // field.
            if (sInstance == null)
            {
                InitInstance();
            }
            return sInstance;
        }
    }

    public static void InitInstance()
    {
        if (MapData.sInstance == null)
        {
            MapData.sInstance = NetMsg.GetFirstAvailableInstance<MapData>("map");
        }
    }

    public System.Action OnMapChanged;

    public int id;

    public long SerializationID
    {
        get { return id; }
    }
    public void Serialize(JsonSerializable.IStreamSerializer s)
    {
        s.Serialize("id", ref id);
        // Node, raiding-party and character sections are read from this same stream, in this
        // order, after the id.
        NodeDataManager.instance.SerializeNodes(s);
        RaidingPartyManager.instance.SerializeRaidingParties(s);
        CharacterDataManager.instance.SerializeCharacters(s);
        // Fires after every Serialize pass, whether or not anything actually changed; the null
        // check covers the case of no subscribers.
        if (OnMapChanged != null)
        {
          OnMapChanged();
        }
    }

    /// <summary>
    /// Returns the node at the given world tile, or null if not available.
    /// </summary>
    public INodeData GetNode(WorldTile worldTile)
    {
        return NodeDataManager.instance.GetNode(worldTile);
    }

    public List<RaidingPartyPublic> GetAllRaidingPartiesForLocation(WorldTile tile)
    {
        return null;
    }

    public void GotoNodeByType(ResourceNode.ResourceType rssType)
    {
      // The camera moves only when the node manager finds a node of that resource type; otherwise
      // the call does nothing.
      INodeData node = NodeDataManager.instance.GetNodeByResourceType(rssType);
      if (node != null)
      {
        MapCamera.Instance.Goto(node.Tile.ToWorldPositionCentered(), null);
      }
    }
}
