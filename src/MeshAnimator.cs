/*
 * Plays vertex-animation clips by swapping the MeshFilter's mesh. MeshAnimator has no Update of
 * its own, so a caller must invoke DoUpdate every frame. Each call advances frameTime at a base
 * rate of 30 frames per second, scaled by the clip's playbackSpeed and by speed. When the clip
 * runs off either end, DoUpdate starts a queued clip, loops, or stops, and it can also apply the
 * clip's root motion. MeshFrameData holds one frame's vertices and root offset.
 * DeltaCompressedFrameData packs frames into a deduplicated table of fixed-point integers, and
 * Decompress rebuilds the frames from it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
[AddComponentMenu("Miscellaneous/Mesh Animator")]
[RequireComponent(typeof(MeshFilter))]
public class MeshAnimator : MonoBehaviour {

	/// <summary>
	/// Visibility is checked in DoUpdate; while off screen, frameTime does not advance, so the clip
	/// pauses.
	/// </summary>
	Renderer rend;
	/// <summary>
	/// Queued clip name; it is played once the current clip runs off an end, or immediately when
	/// nothing is playing.
	/// </summary>
	string nextAnim;

	[HideInInspector]
	public MeshFilter meshFilter;

	public string currentClipName{get;private set;}
	/// <summary>
	/// Null while currentAnimIndex is -1 (stopped or disabled) or out of range.
	/// </summary>
	public MeshAnimation currentAnimation{
		get {
			if (currentAnimIndex < animSet.animations.Length && currentAnimIndex > -1)
				return animSet.animations [currentAnimIndex];
			return null;
		}
	}
	/// <summary>
	/// Starts at 0, so clip 0 counts as current before any Play; -1 means stopped.
	/// </summary>
	public int currentAnimIndex{ get; private set;}
	public int currentFrame;
	public float frameTime;
	float nextAnimSpeed = 1f;
	public float speed = 1;
	public MeshAnimSet animSet;

	void Awake() {
		rend = GetComponent<Renderer>();
		animSet.Init();
	}

	void Start () {
		if (animSet.animations.Length == 0) {
			Debug.LogWarning ("No animations for MeshAnimator on object: " + name+". Disabling.", this);
			enabled = false;
			return;
		}
		if (!meshFilter)
			meshFilter = GetComponent<MeshFilter> ();
	}

	/// <summary>
	/// Resetting to -1 means re-enabling does not resume the clip; DoUpdate idles until Play is
	/// called or a queued clip exists.
	/// </summary>
	void OnDisable() {
		currentAnimIndex = -1;
	}

	/// <summary>
	/// Returns true only when a clip boundary was handled (queued switch, loop or stop), and false
	/// when the whole frame is unchanged or nothing is shown.
	/// </summary>
	public bool DoUpdate() {
		if (currentAnimation == null && nextAnim != null) {
			Play (nextAnim);
		}
		if (null == currentAnimation || !rend.isVisible)
			return false;

		var anim = currentAnimation;
		var atp = anim.playbackSpeed * speed;
		// Example: playbackSpeed 1, speed 2 and deltaTime 0.1 add 0.1 × 60 = 6 frames to
		// frameTime.
		var ttp = atp * 30;
		frameTime += Time.deltaTime * ttp;
		int animFrames = anim.FrameCount;
		int newFrame = (int)(frameTime);
		// Only the integer part matters, so small steps that stay within one frame skip the mesh
		// swap.
		if (newFrame == currentFrame) return false;
		bool changeStat = false;
		currentFrame = newFrame;

		// speed is set before Play so that Play's direction check uses the queued speed.
		if ((currentFrame >= animFrames || currentFrame < 0)&&!String.IsNullOrEmpty(nextAnim)) {
			changeStat = true;
			speed = nextAnimSpeed;
			Play (nextAnim);
			currentFrame = 0;
		} else {
			if (currentFrame >= animFrames) {
				changeStat = true;
				// A looping clip playing forward restarts at frame 0.
				if (anim.wrapMode == WrapMode.Loop) {
					currentFrame = 0;
					frameTime = 0;
				} else {
					currentAnimIndex = -1;
					currentFrame = animFrames - 1;
					frameTime = currentFrame / 30f;
				}
			} else if (currentFrame < 0) {
				changeStat = true;
				// A looping clip played backwards (negative rate) wraps to its last frame.
				if (anim.wrapMode == WrapMode.Loop) {
					currentFrame = animFrames - 1;
					frameTime = currentFrame;
				} else {
					currentAnimIndex = -1;
					currentFrame = 0;
					frameTime = 0;
				}
			}
		}
		// Skipped once the clip has stopped, so the mesh from the previous call stays on screen.
		if (currentAnimIndex > -1) {
			meshFilter.mesh = currentAnimation.GetFrame(currentFrame);
			// The root offset is negated when playing backwards; MultiplyPoint3x4 turns it into a
			// point and writes it as localPosition, which for an object with no parent moves it by
			// pos along its own rotated and scaled axes.
			if (currentAnimation.useRootMotion) {
				Vector3 pos = currentAnimation.GetRootPosition(currentFrame);
				if (pos != Vector3.zero) {
					if(atp<0)
						pos = -pos;
					var m = transform.localToWorldMatrix;
					var ppos = m.MultiplyPoint3x4(pos);
					transform.localPosition = ppos;
				}
			}
		}
		return changeStat;
	}

	/// <summary>
	/// Replaces any clip already queued; spd becomes speed when the queued clip starts.
	/// </summary>
	public void Queue(string anim,float spd=1) {
		nextAnim = anim;
		nextAnimSpeed = spd;
	}

	/// <summary>
	/// Unknown names are ignored, leaving the current clip playing and currentClipName unchanged.
	/// </summary>
	public void Play(string anim) {
		int i = animSet.IndexForAnimation (anim);
		if (i >= 0) {
			currentClipName = anim;
			Play (i);
		}
	}

	/// <summary>
	/// Clears the queue; a negative effective speed starts at the last frame so the clip plays
	/// backwards from its end.
	/// </summary>
	void Play(int index) {
		nextAnim = null;
		nextAnimSpeed = 1f;
		if (index >= animSet.animations.Length) {
			Debug.LogError ("Invalid animation index!");
			return;
		}
		var anim = animSet.animations [index];
			
		float useSpeed = speed * anim.playbackSpeed;
		if (useSpeed > 0f) {
			currentFrame = 0;
			frameTime = 0;
		} else {
			currentFrame = anim.FrameCount - 1;
			frameTime = currentFrame;
		}

		currentAnimIndex = index;
	}
}



/// <summary>
/// One frame's vertices and root offset; vertices are not serialized and are set only through
/// SetVerts, as Decompress does.
/// </summary>
[Serializable]
public class MeshFrameData {
	[NonSerialized]
	Vector3[] decompressed;
	public Vector3 rootPosition = Vector3.zero;
	public Vector3[] verts {get{return decompressed;}}
	public void SetVerts(Vector3[] v){
		decompressed = v;
	}
	/// <summary>
	/// Frames are equal when every vertex matches in order and the root positions match.
	/// </summary>
	public override bool Equals (object obj)		{
		if(obj is MeshFrameData)		{
			var other = (MeshFrameData)obj;
			if(other.verts.Length!=verts.Length)
				return false;
			for(int i=0;i<other.verts.Length;i++)
				if(verts[i]!=other.verts[i])
					return false;
			if(rootPosition!=other.rootPosition)
				return false;
			return true;
		}
		return base.Equals (obj);
	}
	public override int GetHashCode () {
		return base.GetHashCode ();
	}
}
/// <summary>
/// Stores each distinct vertex position once as x, y, z integers, with frameIndexes giving, for
/// each frame and vertex, the position to use.
/// </summary>
[Serializable]
public class DeltaCompressedFrameData {
	/// <summary>
	/// Read only when encoding; the value is copied into accuracy so that decoding uses the scale
	/// the data was encoded with.
	/// </summary>
	public static float compressionAccuracy = 1000;
	public int vertLength;
	[HideInInspector]
	public ushort[] positionsUShort;
	[HideInInspector]
	public uint[] positions;
	[HideInInspector]
	public int[] frameIndexes;
	[HideInInspector]
	public Vector3[] rootPosition = new Vector3[0];
	public float accuracy = 1000f;

	/// <summary>
	/// A power of ten added before scaling so that negative coordinates become non-negative
	/// integers.
	/// </summary>
	public int sizeOffset = 1;

	/// <summary>
	/// Decoding example: a stored value of 1500 with accuracy 1000 and sizeOffset 1 gives 1.5 − 1 =
	/// 0.5.
	/// </summary>
	public MeshFrameData[] Decompress() {
		var c = this;
		// Each frame takes vertLength entries of frameIndexes, so the frame count is their
		// quotient.
		var frames = new MeshFrameData[c.frameIndexes.Length / c.vertLength];
		// The ushort table is used whenever it is non-empty; otherwise the uint table is used.
		bool useShort = c.positionsUShort!=null&&c.positionsUShort.Length>0;
		for (int f = 0; f < frames.Length; f++) {
			Vector3[] verts = new Vector3[c.vertLength];
			for (int v = 0; v < verts.Length; v++) {
				Vector3 vert = Vector3.zero;
				int index = (c.frameIndexes[f * c.vertLength + v] * 3);
				int xIndex = index;
				int yIndex = index + 1;
				int zIndex = index + 2;
				if (useShort) {
					vert.x = (c.positionsUShort[xIndex] / c.accuracy);
					vert.y = (c.positionsUShort[yIndex] / c.accuracy);
					vert.z = (c.positionsUShort[zIndex] / c.accuracy);
				} else {
					vert.x = (c.positions[xIndex] / c.accuracy);
					vert.y = (c.positions[yIndex] / c.accuracy);
					vert.z = (c.positions[zIndex] / c.accuracy);
				}
				vert.x -= c.sizeOffset;
				vert.y -= c.sizeOffset;
				vert.z -= c.sizeOffset;
				verts [v] = vert;
			}
			frames [f] = new MeshFrameData ();
			frames [f].SetVerts (verts);
			// Frames without a stored root position get zero.
			if (f < c.rootPosition.Length)
				frames [f].rootPosition = c.rootPosition [f];
			else
				frames [f].rootPosition = Vector3.zero;
		}
		return frames;
	}
	/// <summary>
	/// Assumes every frame has as many vertices as the first, because indexes are laid out as f ×
	/// vertLength + v.
	/// </summary>
	public static implicit operator DeltaCompressedFrameData(MeshFrameData[] frames) {
		if(frames.Length == 0) 
			return new DeltaCompressedFrameData();
		
		var c = new DeltaCompressedFrameData();
		c.vertLength = frames [0].verts.Length;
		c.frameIndexes = new int[frames [0].verts.Length * frames.Length];
		c.accuracy = compressionAccuracy;

		var verts = new List<Vector3>();
		var dic = new Dictionary<Vector3, int>();
		int sizeoffset = 1;
		c.rootPosition = new Vector3[frames.Length];
		for (int f = 0; f < frames.Length;f++) {
			for (int v = 0; v < frames[f].verts.Length; v++) {
				// The dictionary merges identical positions across all frames, so a vertex that
				// does not move is stored once.
				if (!dic.ContainsKey (frames [f].verts [v])) {
					dic.Add (frames [f].verts [v], verts.Count);
					verts.Add (frames [f].verts [v]);
					// Grows by tens until it exceeds every absolute coordinate; for example, -23.4
					// takes it 1→10→100, and the value is stored as (−23.4 + 100) × 1000 = 76600.
					while (Mathf.Abs (frames [f].verts [v].x) > sizeoffset)
						sizeoffset *= 10;
					while (Mathf.Abs (frames [f].verts [v].y) > sizeoffset)
						sizeoffset *= 10;
					while (Mathf.Abs (frames [f].verts [v].z) > sizeoffset)
						sizeoffset *= 10;
				}
				c.frameIndexes [f * c.vertLength + v] = dic [frames [f].verts [v]];
			}
			c.rootPosition [f] = frames [f].rootPosition;
		}
		c.sizeOffset = sizeoffset;
		// Example: with sizeOffset 1 and accuracy 1000, values stay at or below 2000 and fit in a
		// ushort; with sizeOffset 100 they can reach 200000, so the uint table is kept.
		bool useShort = true;
		c.positions = new uint[verts.Count * 3];
		for (int i = 0; i < verts.Count; i++) {
			// The cast truncates, so precision is 1/accuracy.
			c.positions [i * 3]     = (uint)((verts [i].x + c.sizeOffset) * c.accuracy);
			c.positions [i * 3 + 1] = (uint)((verts [i].y + c.sizeOffset) * c.accuracy);
			c.positions [i * 3 + 2] = (uint)((verts [i].z + c.sizeOffset) * c.accuracy);
			if (useShort) {
				if (c.positions [i * 3] > ushort.MaxValue)
					useShort = false;
				else if (c.positions [i * 3 + 1] > ushort.MaxValue)
					useShort = false;
				else if (c.positions [i * 3 + 2] > ushort.MaxValue)
					useShort = false;
			}
		}
		if (useShort) {
			c.positionsUShort = new ushort[c.positions.Length];
			for (int i = 0; i < c.positions.Length; i++) {
				c.positionsUShort [i] = (ushort)c.positions [i];
			}
			// Only one table is kept, and Decompress chooses between them by checking whether
			// positionsUShort is non-empty.
			c.positions = null;
		}
		return c;
	}
}
