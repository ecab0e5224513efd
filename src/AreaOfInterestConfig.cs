using static JsonSerializable;
using UnityEngine;

/// <summary>
/// Configurable variables from server to define how AreaOfInterestManager will work.
/// </summary>
public sealed class AreaOfInterestConfig : ISerializable
{
	public int width;

	public int height;

	public int center_of_interest_change_tolerance;

	public int range_of_interest_size;

	/// <summary>
	/// Keys must match the server's field names. width and height are tiles per area cell, used to
	/// turn cell ranges into tile bounds.
	/// </summary>
	public void Serialize(IStreamSerializer s)
	{
		s.Serialize ("width", ref width);
		s.Serialize ("height", ref height);
		s.Serialize ("center_of_interest_change_tolerance", ref center_of_interest_change_tolerance);
		s.Serialize ("range_of_interest_size", ref range_of_interest_size);
	}
}
