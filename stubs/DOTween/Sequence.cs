// Stand-in for DOTween's Sequence: nested tweens and callbacks laid out on one timeline that it plays.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		/// <summary>A nested tween or a callback at its place on the timeline.</summary>
		sealed class Item
		{
			public float start;
			public Tween tween;
			public TweenCallback callback;
			public bool reached;            // the timeline has gone past its start in this pass
		}

		readonly List<Item> mItems = new List<Item>();  // ordered by start time, then by insertion
		float mLastInsert;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal void DoInsert(float at, Tween tween)
		{
			if (tween == null || tween == this || !tween.active || tween.sequenceParent != null)
			{
				return;
			}
			TweenManager.Remove(tween);
			tween.sequenceParent = this;
			tween.isPlaying = false;
			if (tween.loops < 0)
			{
				// An endless tween plays one loop inside a sequence.
				tween.loops = 1;
			}
			float start = at + (tween.delayComplete ? 0f : tween.delay);
			tween.delayComplete = true;
			AddItem(new Item { start = start, tween = tween });
			duration = Math.Max(duration, start + tween.FullDuration);
			mLastInsert = at;
		}

		internal void DoAppend(Tween tween)
		{
			DoInsert(duration, tween);
		}

		internal void DoJoin(Tween tween)
		{
			DoInsert(mLastInsert, tween);
		}

		internal void DoAppendInterval(float interval)
		{
			mLastInsert = duration;
			duration += interval;
		}

		internal void DoInsertCallback(float at, TweenCallback callback)
		{
			AddItem(new Item { start = at, callback = callback });
			duration = Math.Max(duration, at);
			mLastInsert = at;
		}

		void AddItem(Item item)
		{
			int i = mItems.Count;
			while (i > 0 && mItems[i - 1].start > item.start)
			{
				i--;
			}
			mItems.Insert(i, item);
		}

		internal override void Startup()
		{
			// Each nested tween reads its own start values when the timeline first reaches it.
		}

		internal override void Apply(float oldPos, float newPos, bool forward, bool fire)
		{
			int oldLoop = LoopOf(oldPos);
			int newLoop = LoopOf(newPos);
			if (forward)
			{
				for (int k = oldLoop; k < newLoop; k++)
				{
					bool reversed = IsReversedLoop(k);
					MoveTo(reversed ? 0f : duration, !reversed, fire);
					if (loopType == LoopType.Restart)
					{
						MoveTo(0f, false, false);
					}
				}
			}
			else
			{
				for (int k = oldLoop; k > newLoop; k--)
				{
					bool reversed = IsReversedLoop(k);
					MoveTo(reversed ? duration : 0f, reversed, fire);
					if (loopType == LoopType.Restart)
					{
						MoveTo(duration, true, false);
					}
				}
			}
			float local = LocalTime(newPos, newLoop);
			if (duration > 0f)
			{
				float eased = EaseManager.Evaluate(easeType, easeCurve, local / duration) * duration;
				local = Math.Max(0f, Math.Min(duration, eased));
			}
			MoveTo(local, forward != IsReversedLoop(newLoop), fire);
		}

		/// <summary>
		/// Moves the timeline to t. Forwards, items whose start is reached play up to t (callbacks fire, nested
		/// tweens that end fire OnComplete); backwards, items go back to t, or to their start values once t is
		/// before them or at 0.
		/// </summary>
		void MoveTo(float t, bool forward, bool fire)
		{
			if (forward)
			{
				foreach (Item item in mItems.ToArray())
				{
					if (!active)
					{
						return;
					}
					if (t < item.start)
					{
						break;
					}
					if (item.tween == null)
					{
						if (!item.reached)
						{
							item.reached = true;
							if (fire)
							{
								Fire(item.callback);
							}
						}
						continue;
					}
					float local = Math.Min(t - item.start, item.tween.FullDuration);
					if (item.reached && local == item.tween.position && (item.tween.isComplete || local < item.tween.FullDuration))
					{
						// Unchanged: left alone, so that a later item on the same value keeps its say.
						continue;
					}
					item.reached = true;
					if (item.tween.Goto(local, true, fire) && fire)
					{
						Fire(item.tween.onComplete);
					}
				}
				return;
			}
			Item[] items = mItems.ToArray();
			for (int i = items.Length - 1; i >= 0; i--)
			{
				Item item = items[i];
				if (!active)
				{
					return;
				}
				if (!item.reached)
				{
					continue;
				}
				bool before = t < item.start || t <= 0f;
				if (before)
				{
					item.reached = false;
				}
				if (item.tween == null)
				{
					if (before && fire)
					{
						Fire(item.callback);
					}
					continue;
				}
				float local = before ? 0f : Math.Min(t - item.start, item.tween.FullDuration);
				if (!before && local == item.tween.position)
				{
					continue;
				}
				item.tween.Goto(local, false, fire);
			}
		}

		internal override void DoKill(bool fireOnKill)
		{
			if (!active)
			{
				return;
			}
			base.DoKill(fireOnKill);
			foreach (Item item in mItems)
			{
				if (item.tween != null)
				{
					item.tween.DoKill(fireOnKill);
				}
			}
		}
	}
}
