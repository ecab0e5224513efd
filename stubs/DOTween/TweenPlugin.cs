// Stand-in for DOTween's tween plugin base: how a kind of value moves from its start to its end.
namespace DG.Tweening.Plugins.Core
{
	public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
	{
		/// <summary>The value at an eased progress (0 = start, 1 = end; eases may overshoot).</summary>
		internal abstract T1 Evaluate(T1 start, T2 end, float eased);

		/// <summary>The end value of a relative tween: the start moved by the given amount.</summary>
		internal abstract T2 Add(T1 start, T2 by);
	}
}
