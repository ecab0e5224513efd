using Map.CameraBehaviours;

namespace Map.CameraBehaviours
{
	// In which way will camera teleport
	[System.Serializable]
	public enum CameraTeleportType
	{
		/// <summary>
		/// Lerp is zero, so an unset field defaults to Lerp, not Instant.
		/// </summary>
		Lerp,
		Instant
	}
}
