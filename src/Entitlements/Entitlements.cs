/*
 * Models the player's entitlements as the server sends them. Each Entitlement has a symbol, an
 * optional specialization, a state, open and close timestamps and a history of parameter
 * dictionaries. EntitlementInfo fills its granted and claimed lists in Serialize and raises
 * OnEntitlementsUpdated after each pass. Its lookups merge both lists, either as "symbol" or
 * "symbol:specialized" strings or as the Entitlement objects themselves.
 */
using System.Collections.Generic;
using System.Linq;
using SmallerJSON;
using static JsonSerializable;
using System;

namespace Entitlements {
	public class Entitlement : ISerializable {
		public String symbol;
		public String specialized;
		public String state;
		public Timestamp cwinTimeTillOpen;
		public Timestamp cwinTimeTillClose;
		List<ArrayDict> allParams;		// All history params sent down for an entitlement

		public Entitlement () {}
		public virtual void Serialize(IStreamSerializer s) {
			s.Serialize ("symbol", ref symbol);
			s.Serialize ("specialized", ref specialized);
			s.Serialize ("state", ref state);
			s.SerializeTimestamp ("cwinSecsTillOpen", ref cwinTimeTillOpen);
			s.SerializeTimestamp ("cwinSecsTillClose", ref cwinTimeTillClose);
			s.SerializeList("history", ref allParams);
		}

		// ------------------------------------------------
		// GetParam: Returns a param, if any, by key.
		// ------------------------------------------------
		public string GetParam(string key) {
			// Returns the value from the first history entry that has the key, or null if none
			// does. If Serialize found no history list, allParams is null and this returns null.
			string val = null;
			for (int i = 0; val == null && allParams != null && i < allParams.Count; i++) {
				if (allParams[i] [key] != null)
					val = allParams [i] [key].ToString ();
			}
			return val;
		}
	}

	public class EntitlementInfo : ISerializable {
		List<Entitlement> granted;
		List<Entitlement> claimed;

		public event Action OnEntitlementsUpdated;

		public EntitlementInfo () {}

		// -------------------------------------------------
		// GetOwned: Return entitlements owned as a hashset,
		// as a backwards compatible method.
		// -------------------------------------------------
		public HashSet<string> GetOwned() {
			// GetGranted builds a new set, so adding the claimed keys changes no stored state, and
			// a key both granted and claimed appears once.
			HashSet<string> list = GetGranted ();
			list.UnionWith (GetClaimed ());
			return list;
		}

		// -------------------------------------------------
		// GetOwned: Detailed listing
		// -------------------------------------------------
		public List<Entitlement> GetOwnedDetailed() {
			// Granted entries come first, then claimed. Duplicates are kept, and a null list adds
			// nothing, so the result is never null.
			List<Entitlement> list = new List<Entitlement> (); 
			if (granted != null)
				list = list.Concat (granted).ToList ();
			if (claimed != null)
				list = list.Concat (claimed).ToList ();
			return list;
		}

		public HashSet<string> GetGranted() {
			HashSet<string> grantedSet = new HashSet<string> ();
			if (granted != null) {
				for (int i = 0; i < granted.Count; i++) {
					// Key example: symbol "A" with specialized "B" gives "A:B", and a null
					// specialized gives "A". An empty specialized string is not null, so it gives
					// "A:".
					if (granted [i].specialized != null)
						grantedSet.Add (granted [i].symbol + ":" + granted [i].specialized);
					else
						grantedSet.Add (granted [i].symbol);
				}
			}
			return grantedSet;
		}

		public HashSet<string> GetClaimed() {
			HashSet<string> claimedSet = new HashSet<string> ();
			if (claimed != null) {
				for (int i = 0; i < claimed.Count; i++) {
					if (claimed [i].specialized != null)
						claimedSet.Add (claimed [i].symbol + ":" + claimed [i].specialized);
					else
						claimedSet.Add (claimed [i].symbol);
				}
			}
			return claimedSet;
		}

		/// <summary>
		/// Matches on symbol alone, ignoring specialized, and returns the first hit in
		/// granted-then-claimed order. It rebuilds the merged list on every call.
		/// </summary>
		public Entitlement FindOwnedDetailed(string symbol) {
			List<Entitlement> list = GetOwnedDetailed();
			for (int i = 0; i < list.Count; i++) {
				if (list [i].symbol == symbol)
					return list [i];
			}
			return null;
		}

		// -------------------------------------------------
		// Count number of times a specific entitlement is
		// granted, including specialized.
		// -------------------------------------------------
		public int CountGranted(string symbol, string specialized) {
			int count = 0;
			if (granted != null) {
				for (int i = 0; i < granted.Count; i++) {
					// Both fields must match exactly, so passing null for specialized counts only
					// unspecialized grants. Claimed entries are never counted.
					if (granted [i].symbol == symbol && granted [i].specialized == specialized)
						count++;
				}
			}
			return count;
		}


		public virtual void Serialize(IStreamSerializer s) {
			s.SerializeList("granted", ref granted);
			s.SerializeList("claimed", ref claimed);
			// Fires after both lists are replaced, so handlers see the new data.
			if (OnEntitlementsUpdated != null)
				OnEntitlementsUpdated ();
		}
	}
}
