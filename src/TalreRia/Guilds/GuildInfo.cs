/*
 * Defines guild data read from the server, plus a helper for formatting names. BasicGuildInfo
 * reads the id, name, insignia, rank and abbreviation. GuildInfo extends it for the player's own
 * guild and raises OnGuildLoaded and refreshes chat after each pass. GuildDetails adds the
 * description, channels and size figures, while GuildMember and GuildError cover member rows and
 * error codes.
 */
using System;
using static JsonSerializable;

namespace TalreRia.Guilds
{
	public static class GuildUtility
	{
		public static string DecorateNameWithAbbr(string abbr, string name)
		{
			// With no abbreviation the plain name comes back. Otherwise the localized
			// "GuildAbbreviationName" template gets abbr and name as its arguments.
			return string.IsNullOrEmpty(abbr) ? name : LanguageManager.Get("GuildAbbreviationName", abbr, name);
		}
	}

	public class BasicGuildInfo : ISerializable {
		/// <summary>
		/// GetMaxGuildSize returns this constant, not the "maxsize" value that GuildDetails reads.
		/// </summary>
		private const int maxGuildSize = 15;

		public long guildID;
		public string guildName;
		public string guildAbbreviation;
		public ImageRef guildInsignia;
		public string rank;

		public BasicGuildInfo(){}

		public virtual void Serialize(IStreamSerializer s) {
			s.Serialize("id", ref guildID);
			s.Serialize("slabel", ref guildName);
			s.Serialize("sinsignia", ref guildInsignia);
			s.Serialize("rank", ref rank);
			s.Serialize("sabbr", ref guildAbbreviation);
		}

		public string toString() { return "ID: "+guildID+", Name: "+guildName+", Rank: "+rank; }

		public int GetMaxGuildSize ()
		{
			return maxGuildSize;
		}
	}
		
	public sealed class GuildInfo : BasicGuildInfo {

		public event Action OnGuildLoaded;

		public GuildInfo(){}

		public override void Serialize(IStreamSerializer s) {
			base.Serialize (s);

			// Runs after the base fields are set, so handlers and the chat refresh see the new
			// guild id and rank.
			if (OnGuildLoaded != null)
				OnGuildLoaded ();

			GameNotificationChat.Chat.Update ();
		}

		public bool IsLeader() {
			// A positive guildID marks membership, and leadership also needs the exact rank string
			// "LEADER".
			return (guildID > 0 && rank == "LEADER");
		}

		public bool IsMember() {
			return (guildID > 0);
		}
	}

	public sealed class GuildChannels : ISerializable {
		public string all;
		public string officers;

		public GuildChannels() {}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("a", ref all);
			s.Serialize("o", ref officers);
		}
	}

	public class GuildDetails : BasicGuildInfo {
		public string desc;
		public string motd;
		public GuildChannels channels;
		public int level;
		public int size;
		public int maxSize;
		public long created;
		public string enrollmentState;

		public GuildDetails(){}

		public override void Serialize(IStreamSerializer s) {
			// Reads the shared base keys first, then the detail keys.
			base.Serialize(s);
			s.Serialize("description", ref desc);
			s.Serialize("motd", ref motd);
			s.Serialize("chatchannels", ref channels);
			s.Serialize("rlevel", ref level);
			s.Serialize("cursize", ref size);
			s.Serialize("maxsize", ref maxSize);
			s.Serialize("created", ref created);
			s.Serialize("enrollment", ref enrollmentState);
		}
	}

	public sealed class GuildMember : ISerializable {
		public long dbid;
		public string displayName;
		public int playerId;
		public int userId;
		public int power;
		public string rank;
		public int avatar;
		public ImageRef avatarImageRef;
		public WorldTile baseTile;

		public GuildMember() {}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("dbid", ref dbid);
			s.Serialize("display_name", ref displayName);
			s.Serialize("pid", ref playerId);
			s.Serialize("uid", ref userId);
			s.Serialize("rank", ref rank);
			s.Serialize("power", ref power);
			s.SerializeInline("base_tile", ref baseTile);
			// The image reference is rebuilt only when this Serialize call returns true. For
			// example, avatar 12 gives "avatar_atlas_12" in "ui_avatar_atlas_info".
			if(s.Serialize("avatar", ref avatar)) {
				avatarImageRef = new ImageRef("avatar_atlas_" + avatar, "ui_avatar_atlas_info");
			}
		}
	}

	// Error codes from server
	public sealed class GuildError : ISerializable {
		public int code;

		public GuildError() {}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("ecode", ref code);
		}
	}
}
