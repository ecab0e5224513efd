/*
 * Models the friends summary and related social records from the server. Summary.Serialize fills
 * friends, blocked and muted from the "players", "blocked" and "muted" keys. It then sorts friends
 * by heartbeat, newest first, derives friendsOnline from each Player's isOnline flag and raises
 * OnFriendsLoaded. Player sets isOnline itself during its own Serialize, so the online split needs
 * that step to have run first. FriendStatus, Friendship and Invitation describe how two players
 * relate.
 */
using System;
using System.Collections.Generic;
using static JsonSerializable;

namespace TalreRia.Friends {
	[System.Serializable]
	public class Summary : ISerializable {
		public List<Player> friends = new List<Player> ();
		public List<Player> friendsOnline = new List<Player> ();
		public List<Player> blocked = new List<Player> ();
		public List<Player> muted = new List<Player> ();

		public event Action OnFriendsLoaded;

		public Summary () {
		}

		public int FriendTotalCount {
			get { return friends.Count; }
		}
		public int FriendOnlineCount {
			get { return friendsOnline.Count; }
		}

		public bool IsPlayerBlocked(long dbid) {
			if (blocked != null) {
				for (int i = 0; i < blocked.Count; i++) {
					Player player = blocked [i];
					if (player != null && player.dbid == dbid)
						return true;
				}
			}
			return false;
		}

		public bool IsPlayerMuted(long dbid) {
			// A blocked player also counts as muted, so callers get true for blocked ids without
			// checking the muted list.
			if (IsPlayerBlocked (dbid))
				return true;
			if (muted != null) {
				for (int i = 0; i < muted.Count; i++) {
					Player player = muted [i];
					if (player != null && player.dbid == dbid)
						return true;
				}
			}
			return false;
		}

		protected void innerSerialize(IStreamSerializer s) {
			s.SerializeList ("players", ref friends);
			s.SerializeList ("blocked", ref blocked);
			s.SerializeList ("muted", ref muted);

			// Comparing player2 against player1 puts the highest heartbeat first, so heartbeats 5,
			// 9 and 7 become 9, 7 and 5. FindAll keeps list order, so friendsOnline is sorted the
			// same way and is rebuilt on each pass.
			friends.Sort (
				delegate(Player player1, Player player2) {
					return player2.heartbeat.CompareTo (player1.heartbeat);
				}
			);
			friendsOnline = friends.FindAll(friend => friend.isOnline);
		}
			
		public virtual void Serialize (IStreamSerializer s) {
			// Raised only after the lists, the sort and the online split are all in place.
			innerSerialize (s);
			if (OnFriendsLoaded != null)
				OnFriendsLoaded ();
		}

	}


	[System.Serializable]
	public class Player : ISerializable {
		public int playerId;
		public string displayName;
		public PlayerAvatar avatar;
		public long dbid;
		public string userName;
		public string firstName;
		public string lastName;
		public bool isOnline;
		public long heartbeat;

		public Player () {
		}


		public void Serialize (IStreamSerializer s) {
			s.Serialize ("player_id", ref playerId);
			s.Serialize ("display_name", ref displayName);
			s.Serialize ("avatar", ref avatar);
			// The server's "id" key holds the database id that IsPlayerBlocked and IsPlayerMuted
			// compare against.
			s.Serialize ("id", ref dbid);
			s.Serialize ("username", ref userName);
			s.Serialize ("firstName", ref firstName);
			s.Serialize ("lastName", ref lastName);
			s.Serialize ("heartbeat", ref heartbeat);

			// Runs after heartbeat is read, so the flag reflects the value just deserialized.
			isOnline = PubnubSubscriptionManager.IsPlayerOnline (heartbeat);
		}
	}

	[System.Serializable]
	public class FriendStatus : ISerializable {
		public long playerA;
		public long playerB;
		public Friendship friendship;
		public Invitation invitation;
		public bool isBlocked;
		public bool isMuted;
		public List<long> mutualFriends;

		public FriendStatus () {

		}

		public void Serialize (IStreamSerializer s) {
			s.Serialize ("playerA", ref playerA);
			s.Serialize ("playerB", ref playerB);
			s.Serialize ("friendship", ref friendship);
			// The invitation is read from the "friendRequest" key.
			s.Serialize ("friendRequest", ref invitation);
			s.Serialize ("isBlocked", ref isBlocked);
			s.Serialize ("isMuted", ref isMuted);
			s.SerializeList ("mutualFriends", ref mutualFriends);
		}
	}
	[System.Serializable]
	public class Friendship : ISerializable {
		public long sender;
		public long receiver;
		public long created;

		public Friendship () {

		}

		public void Serialize (IStreamSerializer s) {
			s.Serialize ("sender", ref sender);
			s.Serialize ("receiver", ref receiver);
			s.Serialize ("created", ref created);
		}
	}
	/// <summary>
	/// Unlike Friendship, which keeps only ids, an invitation holds full Player records for the
	/// sender and the receiver.
	/// </summary>
	[System.Serializable]
	public class Invitation : ISerializable {
		public Player sender;
		public Player receiver;
		public long created;

		public Invitation () {

		}

		public void Serialize (IStreamSerializer s) {
			s.Serialize ("sender", ref sender);
			s.Serialize ("receiver", ref receiver);
			s.Serialize ("created", ref created);
		}
	}
}
