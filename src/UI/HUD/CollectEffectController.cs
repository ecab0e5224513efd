/*
 * Animates a batch of collect effects toward one target, with every object in the batch following
 * a single randomly picked curve. Each object runs its own coroutine after a random delay. It is
 * moved by the curve evaluated at elapsed time over duration, and the finished callback fires once
 * per object.
 */
namespace UI.HUD 
{
    using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class CollectEffectController : MonoBehaviour
	{
		public CollectEffectAnimationSettings settings;

		public void ShowCollectEffects(List<CollectEffect> collectObjects, CollectEffectTarget target, CollectEffectFinished onFinished)
		{
			AnimationCurve curve = GetRandomCurve();
			for (int i = 0; i < collectObjects.Count; i++)
			{
				StartCoroutine(ProcessAnimation(collectObjects[i], 
					target, 
					curve, 
					settings.EffectDuration, 
					Random.Range(settings.MinDelay, settings.MaxDelay), 
					onFinished
				));
			}
		}

		private AnimationCurve GetRandomCurve()
		{
			// The integer overload of Random.Range excludes its upper bound, so any index from 0
			// to Length-1 can be picked. An empty bank throws.
			return settings.CurveBank[Random.Range(0, settings.CurveBank.Length)];
		}

		private IEnumerator ProcessAnimation(CollectEffect collectObject, CollectEffectTarget target, AnimationCurve curve, float duration, float delay, CollectEffectFinished onFinished)
		{
			yield return new WaitForSeconds(delay);

			Vector3 startPosition = collectObject.Position;

			float timer = 0f;
			// Frame time is read again at every step, so the flight follows elapsed time.
			while (timer < duration)
			{
				yield return null;

				timer += Time.deltaTime;
				float lerp = timer / duration;
				// The target position is read every frame, so a moving target is followed.
				// LerpUnclamped lets curve values above 1 overshoot past it.
				collectObject.Position = Vector3.LerpUnclamped(startPosition, target.Position, curve.Evaluate(lerp));
			}

			// The last frame can end past the duration, for example 2.03 / 2 = 1.015. This final
			// step snaps the object to the curve's end value.
			collectObject.Position = Vector3.LerpUnclamped(startPosition, target.Position, curve.Evaluate(1));

			if (onFinished != null)
			{
				onFinished(collectObject, target);
			}
		}

		public delegate void CollectEffectFinished(CollectEffect collectObject, CollectEffectTarget collectTarger);
	}
}
