// Stand-in for DOTween's EaseManager: the easing formulas, applied to a 0..1 progress.
using System;
using UnityEngine;

namespace DG.Tweening.Core.Easing
{
	public static class EaseManager
	{
		const float kBackOvershoot = 1.70158f;

		/// <summary>The eased progress for a 0..1 progress; a curve, when set, is read at the progress instead.</summary>
		internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
		{
			if (curve != null)
			{
				return curve.Evaluate(t);
			}
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InQuad:
					return t * t;
				case Ease.InOutCubic:
					if (t < 0.5f)
					{
						return 4f * t * t * t;
					}
					float u = t - 1f;
					return 4f * u * u * u + 1f;
				case Ease.OutBack:
					float b = t - 1f;
					return b * b * ((kBackOvershoot + 1f) * b + kBackOvershoot) + 1f;
				case Ease.InOutBounce:
					if (t < 0.5f)
					{
						return (1f - OutBounce(1f - 2f * t)) * 0.5f;
					}
					return (1f + OutBounce(2f * t - 1f)) * 0.5f;
				default:
					// OutQuad, the library's default ease, also stands for an unset value.
					return -t * (t - 2f);
			}
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
