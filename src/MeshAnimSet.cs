/*
 * Asset pairing a base mesh with animations; Init builds each animation's frames once and caches
 * their names, which IndexForAnimation searches.
 */
using UnityEngine;

[CreateAssetMenu]
public class MeshAnimSet : ScriptableObject {

		public Mesh baseMesh;
		public MeshAnimation[] animations;

		[System.NonSerialized] private string[] animationNames;

		public void Init() {
				if (animationNames == null) {
						animationNames = new string[animations.Length];
						for (int i = 0; i < animations.Length; i++) {
								if (animations[i] != null) {
										animations[i].GenerateFrames(baseMesh);
										animationNames[i] = animations[i].name;
								}
						}
				}
		}
	
		public int IndexForAnimation(string anim) {
				if (string.IsNullOrEmpty(anim)) {
						return -1;
				}
				// Init must run first, as animationNames is null before it; empty or unmatched
				// names give -1.
				for (int i = 0; i < animations.Length; i++) {
						if (animationNames[i] == anim) {
								return i;
						}
				}
				return -1;
		}

}
