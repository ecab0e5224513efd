/*
 * Who holds a node: nobody, the player, an ally or an enemy.
 */
using UnityEngine;

namespace Map.Nodes
{
	public enum OccupiedForce
	{
		NONE,
		PLAYER,
		ALLY,
		ENEMY
	}
}
