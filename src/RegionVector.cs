using UnityEngine;

/// <summary>
/// A region of the map grid, VirtualizeScene.blockSize world units (16x16 tiles) on each side.
/// </summary>
public struct RegionVector
{
	public static readonly RegionVector zero = new RegionVector(0, 0);

	public int x;
	public int y;

	public RegionVector(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// The region's bottom-left corner on the ground plane; (2, 3) gives (320, 0, 480).
	/// </summary>
	public Vector3 ToWorldPosition()
	{
		return new Vector3(x * VirtualizeScene.blockSize, 0f, y * VirtualizeScene.blockSize);
	}

	public override bool Equals(object obj)
	{
		return obj is RegionVector && this == (RegionVector)obj;
	}

	public override int GetHashCode()
	{
		return x + y * VirtualizeScene.sizeX;
	}

	public static bool operator ==(RegionVector a, RegionVector b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(RegionVector a, RegionVector b)
	{
		return !(a == b);
	}

	public override string ToString()
	{
		return NodeUtil.CoordsToString(x, y);
	}
}
