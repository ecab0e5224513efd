/*
 * View contract that displays an avatar's name and level, and sets the avatar from a level, an id
 * and a mode.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IAvatarView
	{
		void SetAvatarName(string name);
		void SetLevel(int level);
		void SetAvatar(int level, int avatarId, int mode);
	}
}
