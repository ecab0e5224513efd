using Map.CameraBehaviours;

namespace Map.CameraBehaviours
{
	// What axis will camera move in
	[System.Serializable]
	public enum CameraMoveAxis
	{
		/// <summary>
		/// Unity saves serialized enums as integers, so reordering changes the axis saved on
		/// existing components.
		/// </summary>
		X,
		Y,
		Z,
		XY,
		XZ,
		YZ
	}
}
