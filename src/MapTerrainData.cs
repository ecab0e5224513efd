using UnityEngine;

/// <summary>
/// The terrain asset the world settings point at. It is only carried by PrefabCompilerSettings; the
/// game reads nothing from it.
/// </summary>
public class MapTerrainData : ScriptableObject
{
}
