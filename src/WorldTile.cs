using UnityEngine;
using static JsonSerializable;

/// <summary>
/// A tile of the world map, counted from the map origin. A region holds 16x16 tiles, and a tile is
/// LocalTile.sTileSize world units across, with tile (x, y) covering world x and z from
/// (x, y) * sTileSize up to the next tile.
/// </summary>
public struct WorldTile : ISerializable
{
	const int kRegionTiles = 16;

	public static readonly WorldTile zero = new WorldTile(0, 0);

	public int x;
	public int y;

	public WorldTile(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// The tile under a world position; the height is ignored.
	/// </summary>
	public WorldTile(Vector3 worldPos)
	{
		x = Mathf.FloorToInt(worldPos.x / LocalTile.sTileSize);
		y = Mathf.FloorToInt(worldPos.z / LocalTile.sTileSize);
	}

	/// <summary>
	/// The region's origin (bottom-left) tile.
	/// </summary>
	public WorldTile(RegionVector region)
		: this(region, new LocalTile(0, 0))
	{
	}

	public WorldTile(RegionVector region, LocalTile local)
	{
		x = region.x * kRegionTiles + local.x;
		y = region.y * kRegionTiles + local.y;
	}

	/// <summary>
	/// The tile's bottom-left corner on the ground plane.
	/// </summary>
	public Vector3 ToWorldPosition()
	{
		return new Vector3(x * LocalTile.sTileSize, 0f, y * LocalTile.sTileSize);
	}

	public Vector3 ToWorldPositionCentered()
	{
		return new Vector3((x + 0.5f) * LocalTile.sTileSize, 0f, (y + 0.5f) * LocalTile.sTileSize);
	}

	public RegionVector ToRegionVector()
	{
		return new RegionVector(FloorDiv(x, kRegionTiles), FloorDiv(y, kRegionTiles));
	}

	/// <summary>
	/// The tile's place inside its region, 0 to 15 on each axis.
	/// </summary>
	public LocalTile ToTileVector()
	{
		RegionVector region = ToRegionVector();
		return new LocalTile(x - region.x * kRegionTiles, y - region.y * kRegionTiles);
	}

	/// <summary>
	/// Bounds are inclusive on every edge: (x, y) is the lowest tile and (z, w) the highest.
	/// </summary>
	public bool InBounds(IntVector4 bounds)
	{
		return x >= bounds.x && y >= bounds.y && x <= bounds.z && y <= bounds.w;
	}

	/// <summary>
	/// Straight-line distance in tiles.
	/// </summary>
	public static float Distance(WorldTile a, WorldTile b)
	{
		float dx = a.x - b.x;
		float dy = a.y - b.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	static int FloorDiv(int value, int divisor)
	{
		return Mathf.FloorToInt((float)value / divisor);
	}

	public void Serialize(IStreamSerializer s)
	{
		s.Serialize("x", ref x);
		s.Serialize("y", ref y);
	}

	public override bool Equals(object obj)
	{
		return obj is WorldTile && this == (WorldTile)obj;
	}

	public override int GetHashCode()
	{
		return x * 7919 + y;
	}

	public static bool operator ==(WorldTile a, WorldTile b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(WorldTile a, WorldTile b)
	{
		return !(a == b);
	}

	public override string ToString()
	{
		return NodeUtil.CoordsToString(x, y);
	}
}
