using System;
using UnityEngine;
using UnityEngine.Networking;

using SimpleJSON;

[Serializable]
public enum LeaderboardType {
	/// <summary>
	/// Unity stores enum fields as integers; reordering members changes saved values.
	/// </summary>
	PlayerPower,
	CommunityPower
}
