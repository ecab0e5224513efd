/*
 * Abstract base for selectable map tile objects; it exposes the world position and settable tile
 * data and leaves selection to subclasses.
 */
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Tiles.Objects {
  public abstract class MapTileObject : MonoBehaviour, IMapSelectableObject
  {
    public abstract void Select();
    public abstract void Deselect();

    public Vector3 Position { get { return transform.position; } }
    public ITileData TileData { get; set; }
  }
}
