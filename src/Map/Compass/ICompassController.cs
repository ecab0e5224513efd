namespace Map.Compass
{
	//MAP-FEATURE-COMPASS: Interface of compass behavior
	public interface ICompassController
	{
		/// <summary>
		/// The interface has no marker id, so callers must keep the marker reference to remove it
		/// later.
		/// </summary>
		void AddMarker(ICompassMarker marker);

		void RemoveMarker(ICompassMarker marker);
	}
}
