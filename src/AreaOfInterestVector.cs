using UnityEngine;

/// <summary>
/// An area-of-interest cell: world tiles divided by the cell size in ConfigFromServer's
/// area_of_interest (width by height tiles).
/// </summary>
public struct AreaOfInterestVector
{
	public int x;
	public int y;

	public AreaOfInterestVector(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public AreaOfInterestVector(ref WorldTile tile)
	{
		AreaOfInterestConfig config = ConfigFromServer.Instance.area_of_interest;
		x = Mathf.FloorToInt((float)tile.x / config.width);
		y = Mathf.FloorToInt((float)tile.y / config.height);
	}

	/// <summary>
	/// The cells within range_of_interest_size of this one; right and top are inclusive, so a size
	/// of 1 around (5, 5) gives 4, 4, 6, 6.
	/// </summary>
	public void GetRangeOfInterest(out int left, out int bottom, out int right, out int top)
	{
		int size = ConfigFromServer.Instance.area_of_interest.range_of_interest_size;
		left = x - size;
		bottom = y - size;
		right = x + size;
		top = y + size;
	}

	/// <summary>
	/// True when this cell is more than center_of_interest_change_tolerance cells from the centre
	/// on either axis.
	/// </summary>
	public bool IsOutOfCenterChangeTolerance(ref AreaOfInterestVector center)
	{
		int tolerance = ConfigFromServer.Instance.area_of_interest.center_of_interest_change_tolerance;
		return Mathf.Abs(x - center.x) > tolerance || Mathf.Abs(y - center.y) > tolerance;
	}
}
