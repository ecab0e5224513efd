// Stand-in for DOTween's Tweener and TweenerCore: a tween that moves one value through a getter and a setter.
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Core;

namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
		internal Tweener()
		{
			// Every tween starts with OutQuad here; DOTween uses DOTween.defaultEaseType, OutQuad
			// unless changed.
			easeType = Ease.OutQuad;
		}

		/// <summary>Writes the value at an eased progress.</summary>
		internal abstract void SetValue(float eased);

		internal override void Apply(float oldPos, float newPos, bool forward, bool fire)
		{
			float progress;
			if (duration <= 0f)
			{
				progress = isComplete ? 1f : 0f;
			}
			else
			{
				progress = LocalTime(newPos, LoopOf(newPos)) / duration;
			}
			SetValue(EaseManager.Evaluate(easeType, easeCurve, progress));
		}
	}
}

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly ABSTweenPlugin<T1, T2, TPlugOptions> mPlugin;
		readonly DOGetter<T1> mGetter;
		readonly DOSetter<T1> mSetter;
		readonly T2 mEndValue;
		T1 mStart;
		T2 mEnd;

		internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
		{
			mPlugin = plugin;
			mGetter = getter;
			mSetter = setter;
			mEndValue = endValue;
			this.duration = duration;
		}

		internal override void Startup()
		{
			mStart = mGetter();
			mEnd = isRelative ? mPlugin.Add(mStart, mEndValue) : mEndValue;
		}

		internal override void SetValue(float eased)
		{
			mSetter(mPlugin.Evaluate(mStart, mEnd, eased));
		}
	}
}
