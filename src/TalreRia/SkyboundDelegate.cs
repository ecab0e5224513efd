using System.Collections.Generic;
using UnityEngine;
using TalreRia.Analytics;


namespace TalreRia {
	/// <summary>
	/// This is intended to be the 1st point of contact for Client to hit anything Skybound. Create new apis and methods here.
	/// </summary>
	public static class SkyboundDelegate {

		/// <summary>
		/// Logs the email in plain text before tracking; the final false is passed through to
		/// TrackEvent unchanged.
		/// </summary>
		public static void SubscribeToInsiders(long gamerTag, string email) {
			Debug.Log(string.Format("SkyboundDelegate: User {0} has subscribed with email {1}", gamerTag, email));

			AnalyticsTracker analytics = AnalyticsTracker.Instance;
			SkyboundInsidersEvent customEvent = new SkyboundInsidersEvent(email);
			analytics.TrackEvent(gamerTag, customEvent, false);
		}
	}
	
	/// <summary>
	/// Analytic event to be sent when any type of event for Skybound Insiders
	/// 
	/// Event: "skybound_insider"
	/// </summary>
	public class SkyboundInsidersEvent : Analytics.CustomEvent {

		public string email;

		/// <summary>
		/// The event name "skybound_insider" and the "skybound"/"signup" arguments identify this
		/// event downstream, so renaming them splits the analytics data.
		/// </summary>
		public SkyboundInsidersEvent(string email) : base("skybound_insider", null, "skybound", "signup") {

			this.email = email;
		}

		/// <summary>
		/// Only the email is added to the payload; the gamer tag travels with TrackEvent instead.
		/// </summary>
		override protected Dictionary<string, object> CustomPayload () {
			return new Dictionary<string, object>() {
				{"email", email}
			};
		}
	}
}
