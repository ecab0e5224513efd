// Stand-in for DOTween's static entry point, and the manager that advances every playing tween once a frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float, float, FloatOptions>(FloatPlugin.Instance, getter, setter, endValue, duration);
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new TweenerCore<int, int, NoOptions>(IntPlugin.Instance, getter, setter, endValue, duration);
		}

		/// <summary>Kills the tweens whose target is the given object; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in TweenManager.WithTarget(targetOrId))
			{
				if (complete)
				{
					t.DoComplete(false);
				}
				if (t.active)
				{
					t.DoKill(true);
				}
				count++;
			}
			return count;
		}

		/// <summary>Plays the paused tweens whose target is the given object; returns how many.</summary>
		public static int Play(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in TweenManager.WithTarget(targetOrId))
			{
				if (!t.isPlaying && !(t.isComplete && !t.isBackwards))
				{
					t.isPlaying = true;
					count++;
				}
			}
			return count;
		}

		/// <summary>Completes every tween; nested callbacks fire only with withCallbacks. Returns how many.</summary>
		public static int CompleteAll(bool withCallbacks = false)
		{
			int count = 0;
			foreach (Tween t in TweenManager.All())
			{
				if (t.active && !t.isComplete && t.loops >= 0)
				{
					t.DoComplete(withCallbacks);
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>The live root tweens (nested ones are driven by their sequence), advanced on the frame pump.</summary>
	internal static class TweenManager
	{
		static readonly List<Tween> sTweens = new List<Tween>();

		static TweenManager()
		{
			FramePump.Updating += Update;
		}

		internal static void Add(Tween tween)
		{
			sTweens.Add(tween);
		}

		internal static void Remove(Tween tween)
		{
			sTweens.Remove(tween);
		}

		internal static Tween[] All()
		{
			return sTweens.ToArray();
		}

		internal static List<Tween> WithTarget(object target)
		{
			return sTweens.FindAll(t => t.active && target != null && ReferenceEquals(t.target, target));
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in sTweens.ToArray())
			{
				if (!t.active)
				{
					continue;
				}
				if (t.TargetDestroyed)
				{
					t.DoKill(false);
					continue;
				}
				if (!t.isPlaying || t.createdFrame == Time.frameCount)
				{
					continue;
				}
				try
				{
					t.Update(dt);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.DoKill(false);
				}
			}
		}
	}
}
