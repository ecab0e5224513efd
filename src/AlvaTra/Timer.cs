/*
 * Models a server-driven countdown owned by a building or a builder, and turns its remaining time
 * into a display state, a completion percentage and a premium-resource speedup cost. Serialize
 * passes each field through the stream serializer by key. It reads owner-specific data only when a
 * "data" key is present, then raises Changed, so listeners hear about every refresh. Complete and
 * ForceComplete hand the id to TimerMessages with the caller's callbacks. Complete first checks
 * IsCompletable; if that fails it unlocks the UI and returns false. The free-speedup window comes
 * from the character's freeTimerSpeedupSeconds, compared with the seconds left.
 */
using System;
using System.Linq;
using static JsonSerializable;
using ServerData.Commerce;
using UI.FloatyText;

namespace AlvaTra {
	[Serializable]
	public partial class Timer : IDeletable, ISerializable, ISerializeIdentifiable, Timestamp.IDuration {
		public enum OwnerType : int {
			Building = 1,
			Builder = 2,
		}

		public enum TimerState : int {
			None = 0,
			InProgressBuilding = 1,
			InProgressAction = 2,
			Completeable = 3,
			Complete = 4
		}

		public event Action Changed;
		public event Action Deleted;

		public int id;
		public OwnerType ownerType;
		public int ownerId;
		public BaseOwnerData ownerData;
		/// <summary>
		/// Read only through SecondsFromNow and IsComplete, so it behaves as the moment the
		/// countdown ends.
		/// </summary>
		public Timestamp secondsRemaining;
		public Timestamp startTime;
		public int originalDuration;
		public bool supportsFreeSpeedup;
		public string speedupKey;

		public long SerializationID {
			get { return id; }
		}

		public void AfterDelete() {
			if(Deleted != null) {
				Deleted();
			}
		}

		/// <summary>
		/// Completion is checked before the free window, so a finished timer always reports
		/// Complete. Otherwise a Builder owner maps to InProgressBuilding and any other owner maps
		/// to InProgressAction.
		/// </summary>
		public TimerState State {
			get {
				if(IsComplete) {
					return TimerState.Complete;
				}
				if(InFreeSpeedupRange) {
					return TimerState.Completeable;
				}
				return ownerType == OwnerType.Builder ? TimerState.InProgressBuilding : TimerState.InProgressAction;
			}
		}

		public bool IsComplete {
			get { return secondsRemaining.IsComplete; }
		}

		public bool IsIncomplete {
			get { return !IsComplete; }
		}

		/// <summary>
		/// True once the countdown ends, or while the remaining time is inside the free speedup
		/// window.
		/// </summary>
		public bool IsCompletable {
			get { return IsComplete || (InFreeSpeedupRange && supportsFreeSpeedup); }
		}

		public bool InFreeSpeedupRange {
			get { return supportsFreeSpeedup && SecondsFromFree <= 0; }
		}

		/// <summary>
		/// Example: with 400 seconds left and a free allowance of 300 this gives 100. With 200
		/// seconds left the result is clamped to 0, which puts the timer in the free range.
		/// </summary>
		public float SecondsFromFree {
			get { return UnityEngine.Mathf.Max(0, secondsRemaining.SecondsFromNow - Character.Instance.freeTimerSpeedupSeconds); }
		}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("id", ref id);
			s.SerializeEnum("owner_type", ref ownerType);
			s.Serialize("owner_id", ref ownerId);
			s.SerializeTimestamp("seconds_remaining", ref secondsRemaining);
			s.SerializeTimestamp("start_time", ref startTime);
			s.Serialize("original_duration", ref originalDuration);
			s.Serialize("supports_free_speedup", ref supportsFreeSpeedup);
			s.Serialize("speedup_key", ref speedupKey);

			// The owner type read a few lines above picks the parser. Any other owner type leaves
			// ownerData unchanged.
			if (s.HasKey("data")) {
				switch(ownerType) {
				case OwnerType.Building:
					ownerData = Building.SerializeTimerData(s);
					break;
				case OwnerType.Builder:
					ownerData = Builder.SerializeTimerData(s);
					break;
				}
			}

			if(Changed != null) {
				Changed();
			}
		}

		/// <summary>
		/// Remaining seconds are rounded up before pricing, so 12.2 seconds are charged as 13.
		/// </summary>
		public int SpeedupAmmoAmount {
			get { return TimerFormulae.premium_cost_for_speedup(UnityEngine.Mathf.CeilToInt(secondsRemaining.SecondsFromNow)); }
		}

		/// <summary>
		/// Static form that prices an arbitrary number of seconds, not tied to any timer.
		/// </summary>
		public static ICommerceCost MakeSpeedupCost(int seconds) {
			var premium = GameData.Instance.GetResource(ResourceDescription.Type.Ammo);
			return new CommerceCost(premium, TimerFormulae.premium_cost_for_speedup(seconds));
		}

		public ICommerceCost MakeCompleteCost() {
			var premium = GameData.Instance.GetResource(ResourceDescription.Type.Ammo);
			return new CommerceCost(premium, SpeedupAmmoAmount);
		}

        /// <summary>
        /// An unfiltered speedup fits every timer; a filtered one fits only when its filter equals
        /// speedupKey exactly.
        /// </summary>
        public bool AcceptsSpeedup(TimerSpeedupArchetype speedup) {
            if(speedup.Unfiltered) {
                return true;
            }
            
            return speedupKey == speedup.filter;
        }

		/// <summary>
		/// True only means the request was sent; the outcome arrives through the callbacks. The
		/// refusal path unlocks the UI because callers such as Hospital.FreeAction lock it before
		/// calling.
		/// </summary>
		public bool Complete(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
			if(IsCompletable) {
				TimerMessages.Complete(this.id, success, error);
				return true;
			}
			
			UIMgr.Instance.IsUILocked = false;
			return false;
		}

		/// <summary>
		/// Sends the request with no IsCompletable check.
		/// </summary>
		public void ForceComplete(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
			TimerMessages.ForceComplete(this.id, success, error);
		}

		/// <summary>
		/// Gives 0 before the start time has passed and 1 after the end. In between it is 1 minus
		/// the remaining share, so 30 seconds left of 120 gives 0.75.
		/// </summary>
		public float PercentComplete {
			get {
                if(!startTime.IsComplete) {
                    return 0f;
                }
                else if(secondsRemaining.IsComplete) {
					return 1f;
				}
				return 1f - ((float)secondsRemaining.SecondsFromNow / (float)originalDuration);
			}
		}
	}
}
