/*
 * Tags a game object with an integer cluster identifier, defaulting to zero.
 */
using UnityEngine;

public class PrefabClusterMarker : MonoBehaviour {
    public int clusterID = 0;
}
