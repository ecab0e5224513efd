/*
 * Asset holding world map inputs: height, colour and weight textures, terrain data, flock settings
 * and prefab stream lists. It can be created from the asset Create menu.
 */
using UnityEngine;
using System;
using Validation;

[CreateAssetMenu(fileName="settings", menuName="TWD/WorldSettings", order=1)]
public class PrefabCompilerSettings : ScriptableObject {

    [System.Serializable]
    public class StreamEntry {
    	public PrefabStream stream;
    	public RotationOption rot;

		/// <summary>
		/// Each member's value equals its rotation in degrees.
		/// </summary>
		public enum RotationOption {
			k0 = 0,
			k90 = 90,
			k180 = 180,
			k270 = 270,
		}
    }

    public static string sMapFolder = "Assets/AlvaTra/Map/World";

    /// <summary>
    /// An auto-property, so Unity does not serialize it into the asset.
    /// </summary>
    public Texture2D[] icons {get;set;}

    public Texture2D heightMap;
    public Texture2D colorR;
    public Texture2D colorG;
    public Texture2D colorB;
    public Texture2D colorA;
    public Texture2D weights;
    public MapTerrainData terrainData;

	public Texture2D editorOverlay = null;

	[Tooltip("density in R, type (0 for crow, 1 for seagull) in G")]
	public Texture2D flockDensityType = null;

	public FlockConfig crowConfig;
	public FlockConfig seagullConfig;

	[HideInInspector]
	public StreamEntry[] streams;
	public PrefabStream defaultStream;
	public PrefabStream[] availableStreams;
}
