/*
 * How a node's owner relates to the player: self, neutral, ally or enemy.
 */
using UnityEngine;

namespace Map.Nodes
{
	public enum PlayerAlliance
	{
		PLAYER,
		NEUTRAL,
		ALLY,
		ENEMY
	}
}
