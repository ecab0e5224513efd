/*
 * Describes one player avatar: an id, a symbol, display names, three image references, a maximum
 * rarity and a default flag. ListResponse wraps the "avatars" array of a listing reply. Each
 * Serialize maps fields to their snake_case keys.
 */
using System.Collections.Generic;
using static JsonSerializable;

public class PlayerAvatar : ISerializable {
	public int id;
	public string symbol;
	public string name;
	public string shortName;
	public ImageRef icon;
	public ImageRef portrait;
	public ImageRef fullBody;
	public int maxRarity;
	public bool defaultAvatar;

	public	PlayerAvatar(){}

	public void Serialize(IStreamSerializer s) {
		s.Serialize("id", ref id);
		s.Serialize("symbol", ref symbol);
		s.Serialize("name", ref name);
		s.Serialize("short_name", ref shortName);
		s.Serialize("icon", ref icon);
		s.Serialize("portrait", ref portrait);
		s.Serialize("max_rarity", ref maxRarity);
		s.Serialize("full_body", ref fullBody);
		s.Serialize("default_avatar", ref defaultAvatar);
	}


	public class ListResponse : ISerializable {
		public List<PlayerAvatar> avatars;
		public ListResponse () {}

		public void Serialize(IStreamSerializer s) {
			s.SerializeList ("avatars", ref avatars);
		}
	}
}
