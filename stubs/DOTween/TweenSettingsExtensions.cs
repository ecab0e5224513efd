// Stand-in for DOTween's TweenSettingsExtensions: the chained settings and callbacks, and building sequences.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static Sequence Append(this Sequence s, Tween t)
		{
			s.DoAppend(t);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			s.DoJoin(t);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			s.DoInsert(atPosition, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.DoAppendInterval(interval);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.DoInsertCallback(s.duration, callback);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			s.DoInsertCallback(atPosition, callback);
			return s;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onKill = action;
			return t;
		}

		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onRewind = action;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		/// <summary>Waits this long after being played before starting (and reading its start values).</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t.sequenceParent == null)
			{
				t.delay = delay;
				t.elapsedDelay = 0f;
				t.delayComplete = delay <= 0f;
			}
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			t.easeCurve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeCurve = animCurve;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			return t.SetLoops(loops, t.loopType);
		}

		/// <summary>Plays the tween this many times (-1 = endlessly), restarting or going back and forth.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t.sequenceParent == null)
			{
				t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
				t.loopType = loopType;
			}
			return t;
		}

		/// <summary>When set, the end value is read as an offset from the start value.</summary>
		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
		{
			t.isRelative = isRelative;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}
	}
}
