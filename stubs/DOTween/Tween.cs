// Stand-in for DOTween's Tween: the state every tween and sequence shares, and how it moves through time.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		// Settings
		internal float duration;             // one loop, without the delay
		internal int loops = 1;              // -1 = infinite
		internal LoopType loopType;
		internal float delay;
		internal Ease easeType;
		internal AnimationCurve easeCurve;
		internal bool autoKill = true;
		internal bool isRelative;
		internal object target;
		internal TweenCallback onComplete;
		internal TweenCallback onKill;
		internal TweenCallback onRewind;

		// State
		internal Sequence sequenceParent;
		internal bool active = true;
		internal bool isPlaying = true;
		internal bool startupDone;
		internal bool isComplete;
		internal bool delayComplete = true;
		internal float elapsedDelay;
		internal float position;             // time played since the start, across loops
		internal readonly int createdFrame;

		internal Tween()
		{
			createdFrame = Time.frameCount;
			TweenManager.Add(this);
		}

		public bool isBackwards { get; internal set; }

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		/// <summary>Reads the start values; called once, at the first move.</summary>
		internal abstract void Startup();

		/// <summary>Applies the new position to the tweened values (or to the nested tweens of a sequence).</summary>
		internal abstract void Apply(float oldPos, float newPos, bool forward, bool fire);

		internal int LoopOf(float pos)
		{
			if (duration <= 0f)
			{
				return 0;
			}
			int k = (int)Math.Floor(pos / duration);
			if (loops > 0 && k >= loops)
			{
				k = loops - 1;
			}
			return Math.Max(0, k);
		}

		internal bool IsReversedLoop(int k)
		{
			return loopType == LoopType.Yoyo && k % 2 == 1;
		}

		/// <summary>Time inside the loop that holds pos, running backwards in the odd loops of a yoyo.</summary>
		internal float LocalTime(float pos, int k)
		{
			float local = loops > 0 && pos >= FullDuration ? duration : Math.Max(0f, Math.Min(duration, pos - k * duration));
			return IsReversedLoop(k) ? duration - local : local;
		}

		/// <summary>
		/// Moves to a position (0..full duration), reading the start values first if not done yet. Nested callbacks
		/// fire only when fire is set. Returns true when this move completed the tween; its own OnComplete is left
		/// to the caller.
		/// </summary>
		internal bool Goto(float newPos, bool forward, bool fire)
		{
			if (!startupDone)
			{
				startupDone = true;
				Startup();
			}
			float oldPos = position;
			bool wasComplete = isComplete;
			float full = FullDuration;
			position = newPos;
			isComplete = loops >= 0 && newPos >= full && (forward || full > 0f);
			Apply(oldPos, newPos, forward, fire);
			return isComplete && !wasComplete;
		}

		/// <summary>One frame of a playing root tween.</summary>
		internal void Update(float dt)
		{
			if (!delayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay)
				{
					return;
				}
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			if (isBackwards)
			{
				bool wasAtStart = position <= 0f;
				Goto(Math.Max(0f, position - dt), false, true);
				if (active && isBackwards && position <= 0f)
				{
					isPlaying = false;
					if (!wasAtStart)
					{
						Fire(onRewind);
					}
				}
				return;
			}
			bool completed = Goto(Math.Min(FullDuration, position + dt), true, true);
			if (loops < 0 && duration > 0f && position >= 2f * duration)
			{
				// Keeps an endless tween's position small; an even number of loops leaves yoyo parity as it was.
				position -= 2f * duration * (float)Math.Floor(position / (2f * duration));
			}
			if (active && isComplete)
			{
				isPlaying = false;
				if (completed)
				{
					Fire(onComplete);
					if (autoKill && active && isComplete && !isPlaying)
					{
						DoKill(true);
					}
				}
			}
		}

		internal void DoComplete(bool withCallbacks)
		{
			if (!active || sequenceParent != null || loops < 0 || isComplete)
			{
				return;
			}
			delayComplete = true;
			Goto(FullDuration, true, withCallbacks);
			isPlaying = false;
			Fire(onComplete);
			if (autoKill && active && isComplete && !isPlaying)
			{
				DoKill(true);
			}
		}

		/// <summary>Back to the start values, paused; OnRewind fires if it was not at the start already.</summary>
		internal void DoRewind(bool includeDelay)
		{
			if (!active || sequenceParent != null)
			{
				return;
			}
			bool wasAtStart = position <= 0f && !isComplete;
			GoToStart(includeDelay);
			isPlaying = false;
			if (!wasAtStart)
			{
				Fire(onRewind);
			}
		}

		internal void DoRestart(bool includeDelay, float changeDelayTo)
		{
			if (!active || sequenceParent != null)
			{
				return;
			}
			if (changeDelayTo >= 0f)
			{
				delay = changeDelayTo;
			}
			GoToStart(includeDelay);
			isBackwards = false;
			isPlaying = true;
		}

		void GoToStart(bool includeDelay)
		{
			if (startupDone)
			{
				Goto(0f, false, false);
			}
			position = 0f;
			isComplete = false;
			if (includeDelay)
			{
				elapsedDelay = 0f;
				delayComplete = delay <= 0f;
			}
		}

		/// <summary>Stops the tween for good; OnKill fires unless silent.</summary>
		internal virtual void DoKill(bool fireOnKill)
		{
			if (!active)
			{
				return;
			}
			active = false;
			isPlaying = false;
			TweenManager.Remove(this);
			if (fireOnKill)
			{
				Fire(onKill);
			}
		}

		/// <summary>True when the target is an engine object that has been destroyed.</summary>
		internal bool TargetDestroyed
		{
			get
			{
				UnityEngine.Object o = target as UnityEngine.Object;
				return !ReferenceEquals(o, null) && o == null;
			}
		}

		internal static void Fire(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
