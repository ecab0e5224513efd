/*
 * Builder kinds; Owned and PlayerStart share Standard's value, so all three compare equal.
 */
using UnityEngine;
using ServerData;

[System.Serializable]
public enum BuilderType{
	Standard,
	Rented,
	Owned = Standard,
	PlayerStart = Standard
}
