// Stand-in for the engine's input (Input, Touch, Gyroscope, KeyCode): no device is attached, so nothing is ever pressed or touched.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Escape = 27
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get { return Quaternion.identity; } }
	}

	public static class Input
	{
		static readonly Gyroscope sGyro = new Gyroscope();

		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool mousePresent { get { return false; } }
		public static Gyroscope gyro { get { return sGyro; } }

		/// <summary>There are no touches, so any index is out of range.</summary>
		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
	}
}
