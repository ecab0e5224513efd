/// <summary>
/// Three ints; a value key (SpacialHash cells are keyed by it).
/// </summary>
public struct IntVector3
{
	public int x;
	public int y;
	public int z;

	public IntVector3(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public override bool Equals(object obj)
	{
		return obj is IntVector3 && this == (IntVector3)obj;
	}

	public override int GetHashCode()
	{
		return (x * 7919 + y) * 7919 + z;
	}

	public static bool operator ==(IntVector3 a, IntVector3 b)
	{
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=(IntVector3 a, IntVector3 b)
	{
		return !(a == b);
	}
}
