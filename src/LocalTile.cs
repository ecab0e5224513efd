/// <summary>
/// A tile's place inside its region, 0 to 15 on each axis.
/// </summary>
public struct LocalTile
{
	/// <summary>
	/// World units per tile.
	/// </summary>
	public static float sTileSize = VirtualizeScene.tileSize;

	public int x;
	public int y;

	public LocalTile(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
