namespace AlvaTra {
	public partial class Timer {
		/// <summary>
		/// The owner-specific part of a timer, read from its "data" key by the owner type's
		/// SerializeTimerData (Building.TimerOwnerData, Builder.TimerOwnerData). An interface,
		/// since the owners list it after ISerializable.
		/// </summary>
		public interface BaseOwnerData {
		}
	}
}
