using Map.CameraBehaviours;

public partial class GameViewEvent
{
	/// <summary>
	/// Where the camera should go once the view has switched; null when the event names no place.
	/// </summary>
	public CameraTeleportParams	TeleportParams;
}
