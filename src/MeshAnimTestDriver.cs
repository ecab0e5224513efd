/*
 * Cycles through a list of named animations on this object's MeshAnimator: Start plays entry 0,
 * and Update advances curIndex, wrapping to 0, and plays the next entry whenever DoUpdate returns
 * true.
 */
using System;
using UnityEngine;

public class MeshAnimTestDriver : MonoBehaviour {

		public AnimEntry[] animNames;
		public int curIndex;

		public float masterSpeed = 1f;

		// Use this for initialization
		void Start () {
			if (animNames == null || animNames.Length <= 0) {
				return;
			}
			var anim = this.GetComponent<MeshAnimator>();
			if (anim != null) {
				anim.Play(animNames[0].name);
			}
		}
	
		// Update is called once per frame
		void Update () {
				if (animNames == null || animNames.Length <= 0) {
						return;
				}
				var anim = this.GetComponent<MeshAnimator>();
				if (anim != null) {
						if (anim.DoUpdate()) {
								curIndex++;
								if (curIndex >= animNames.Length) {
										curIndex = 0;
								}

								// Entry speed is scaled by masterSpeed, e.g. 2 × 0.5 plays at 1.
								anim.speed = animNames[curIndex].speed * masterSpeed;

								anim.Play(animNames[curIndex].name);
						}
				}
		}

		[Serializable()]
		public class AnimEntry {
			public string name;
			public float speed = 1f;
		}
}
