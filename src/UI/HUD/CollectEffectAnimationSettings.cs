/*
 * Holds the tunable values for collect flights. These are a bank of motion curves, a flight time
 * in seconds, and a range of random start delays for each object.
 */
namespace UI.HUD
{
	using UnityEngine;

	[CreateAssetMenu]
	public class CollectEffectAnimationSettings: ScriptableObject
	{
		public AnimationCurve[] CurveBank;
		public float EffectDuration = 2f;

		public float MinDelay = 0.2f;
		public float MaxDelay = 0.5f;
	}
}
