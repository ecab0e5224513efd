/// <summary>
/// A nav cell inside a region: a quarter of a tile, so 64 per side across the region's 16 tiles.
/// </summary>
public struct NavVector
{
	public static readonly NavVector zero = new NavVector(0, 0);

	public int x;
	public int y;

	public NavVector(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
