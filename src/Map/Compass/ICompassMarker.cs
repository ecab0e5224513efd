using UnityEngine;

namespace Map.Compass
{
	//MAP-FEATURE-COMPASS: Interface of all compass markers behavior
	public interface ICompassMarker
	{
		/// <summary>
		/// The event has no arguments, so handlers read TargetPosition to get the new value.
		/// </summary>
		event System.Action PositionChanged;

		Vector3 TargetPosition { get; }

		void Show();

		void Hide();

		void UpdateMarker(Vector3 position, Vector3 toTargetVector);
	}
}
