/*
 * Animation asset that stores vertex frames compressed; GenerateFrames decompresses them once into
 * one Mesh per frame, each cloned from a base mesh with that frame's vertices and recalculated
 * normals, and records each frame's root position for GetFrame, GetRootPosition and FrameCount to
 * read.
 */
using UnityEngine;
using System;

[Serializable]
public class MeshAnimation : ScriptableObject {

	public WrapMode wrapMode;
	public float playbackSpeed = 1f;
	public bool useRootMotion = true;

	[HideInInspector]
	public DeltaCompressedFrameData compressedFrameData;
	public float length;

	[NonSerialized] private Mesh[] frames;

	private Vector3[] rootPositions;

	/// <summary>
	/// Throws until GenerateFrames has run, because frames is null before then.
	/// </summary>
	public int FrameCount {
		get {
			return frames.Length;
		}
	}

	public void GenerateFrames(Mesh baseMesh) {
		if (frames == null) {
			var allFrames = compressedFrameData.Decompress();
			var numFrames = allFrames.Length;
			frames = new Mesh[numFrames];
			rootPositions = new Vector3[numFrames];

			for (var i = 0; i < numFrames; ++i) {
				var frameData = allFrames[i];
				rootPositions[i] = frameData.rootPosition;
				frames[i] = GenerateFrame(baseMesh, frameData, i);
			}

			// Released once all frames are built in a player; the editor keeps it, since frames reset between play sessions there.
			if (!Application.isEditor) {
				compressedFrameData = null;
			}
		}
	}

	public Mesh GetFrame(int index) {
		return frames[index];
	}

	public Vector3 GetRootPosition(int index) {
		return rootPositions[index];
	}

	Mesh GenerateFrame(Mesh baseMesh, MeshFrameData frameData, int frame) {
		var mesh = (Mesh) Instantiate(baseMesh);
		// Frame meshes are named after this asset plus their index, e.g. Walk_3.
		mesh.name = this.name + "_" + frame;
		mesh.vertices = frameData.verts;

		mesh.RecalculateNormals();

		return mesh;
	}

}
