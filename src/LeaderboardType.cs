/*
 * Names the available leaderboards, for player power or community power, and marks the enum as
 * serializable.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


[Serializable]
public enum LeaderboardType {
	PlayerPower,
	CommunityPower
}
