/*
 * An integer grid coordinate that compares and hashes by value and loads and saves through
 * JsonSerializable as an object with "x" and "y" keys.
 */
using UnityEngine;
using static JsonSerializable;

/// <summary>
/// A pair of ints, serialized as {"x": .., "y": ..}.
/// </summary>
public struct IntVector2 : ISerializable
{
	public static readonly IntVector2 zero = new IntVector2(0, 0);

	public int x;
	public int y;

	public IntVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Each difference is squared in float, so (0,0) to (3,4) gives sqrt(9 + 16) = 5.
	/// </summary>
	public static float Distance(IntVector2 a, IntVector2 b)
	{
		float dx = a.x - b.x;
		float dy = a.y - b.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// One method both loads and saves; when loading, a missing key leaves that coordinate as it
	/// was.
	/// </summary>
	public void Serialize(IStreamSerializer s)
	{
		s.Serialize("x", ref x);
		s.Serialize("y", ref y);
	}

	public override bool Equals(object obj)
	{
		return obj is IntVector2 && this == (IntVector2)obj;
	}

	public override int GetHashCode()
	{
		// Equal values always hash alike, as Equals needs; (1,2) hashes to 7921.
		return x * 7919 + y;
	}

	public static bool operator ==(IntVector2 a, IntVector2 b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(IntVector2 a, IntVector2 b)
	{
		return !(a == b);
	}

	public override string ToString()
	{
		return NodeUtil.CoordsToString(x, y);
	}
}
