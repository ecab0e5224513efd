// Stand-in for DOTween's TweenExtensions: control of a tween or sequence (nested ones are controlled by their sequence).
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>Jumps to the end values and fires OnComplete (not for endless loops).</summary>
		public static void Complete(this Tween t)
		{
			t.DoComplete(false);
		}

		/// <summary>Reverses the play direction.</summary>
		public static void Flip(this Tween t)
		{
			if (t.active && t.sequenceParent == null)
			{
				t.isBackwards = !t.isBackwards;
			}
		}

		public static bool IsPlaying(this Tween t)
		{
			return t.active && t.isPlaying;
		}

		/// <summary>Stops the tween for good and fires OnKill; with complete, it first jumps to the end.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (!t.active || t.sequenceParent != null)
			{
				return;
			}
			if (complete)
			{
				t.DoComplete(false);
			}
			t.DoKill(true);
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t.active && t.sequenceParent == null)
			{
				t.isPlaying = false;
			}
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t.active && t.sequenceParent == null)
			{
				t.isPlaying = true;
			}
			return t;
		}

		/// <summary>Back to the start values and plays forwards.</summary>
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			t.DoRestart(includeDelay, changeDelayTo);
		}

		/// <summary>Back to the start values and paused.</summary>
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			t.DoRewind(includeDelay);
		}
	}
}
