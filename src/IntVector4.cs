/// <summary>
/// Bounds on a grid: (x, y) is the low corner and (z, w) the high one. Whether the high edges are
/// inclusive is up to the user (VirtualizeScene's block bounds exclude them, tile bounds include
/// them).
/// </summary>
public struct IntVector4
{
	public int x;
	public int y;
	public int z;
	public int w;

	public IntVector4(int x, int y, int z, int w)
	{
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}

	public IntVector4(IntVector4 other)
		: this(other.x, other.y, other.z, other.w)
	{
	}

	public override bool Equals(object obj)
	{
		return obj is IntVector4 && this == (IntVector4)obj;
	}

	public override int GetHashCode()
	{
		return ((x * 7919 + y) * 7919 + z) * 7919 + w;
	}

	public static bool operator ==(IntVector4 a, IntVector4 b)
	{
		return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
	}

	public static bool operator !=(IntVector4 a, IntVector4 b)
	{
		return !(a == b);
	}
}
