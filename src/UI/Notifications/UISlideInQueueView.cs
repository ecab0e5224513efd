/*
 * Animates a stack of RectTransforms. Each one slides in sideways, stays for
 * NotificationDisplayDuration seconds, slides back out and is then removed. A new item goes to the
 * end of ActiveQueue and, after the frame ends, is placed below the previous last item. When an
 * item leaves, the first remaining item eases up to y 0 along SlideUpCurve while the others are
 * restacked beneath it every frame. The removal callback runs only after that slide-up finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Notifications
{
	public class UISlideInQueueView : MonoBehaviour
	{
		public float NotificationDisplayDuration = 3;
		public float NotificationAnimateTime = .5f;
		/// <summary>
		/// Added after subtracting the previous item's height. With a previous y of 0, a height of
		/// 100 and Spacing 35, the next item sits at y -65.
		/// </summary>
		public float Spacing = 35f;

		public SlideDirection Direction = SlideDirection.RIGHT_TO_LEFT;

		public AnimationCurve SlideUpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		public AnimationCurve SlideInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		public enum SlideDirection
		{
			LEFT_TO_RIGHT,
			RIGHT_TO_LEFT
		}

		public delegate void ItemRemovedHandler(RectTransform item);

		List<RectTransform> ActiveQueue = new List<RectTransform>();

        private float MoveDirection
        {
            // Slide-in subtracts MoveDirection times the width from x, and slide-out adds it back.
            // With RIGHT_TO_LEFT (-1) and a width of 200, an item at x 0 moves to 200 and later
            // returns to 0.
            get { return (Direction == SlideDirection.LEFT_TO_RIGHT) ? 1.0f : -1.0f; }
        }

        public void AddToQueue(RectTransform newTransform, ItemRemovedHandler itemFinishedHandler)
        {
            // The previous last item is captured here, before ProcessTransform appends the new
            // one. The first item in an empty queue keeps its own y.
            if(ActiveQueue.Count > 0)
            {
                StartCoroutine(SetInitialPosition(ActiveQueue[ActiveQueue.Count - 1], newTransform));
            }

			StartCoroutine(ProcessTransform(newTransform, itemFinishedHandler));
		}

		IEnumerator ProcessTransform(RectTransform newTransform, ItemRemovedHandler itemFinishedHandler)
		{
			ActiveQueue.Add(newTransform);

			// The width and x used for the slide are read after this wait, not when the item is
			// added.
			yield return Yielders.EndOfFrame;

			yield return StartCoroutine(AnimateTransformXToPosition(newTransform,
				newTransform.anchoredPosition.x - MoveDirection * newTransform.sizeDelta.x));
			

			yield return Yielders.Seconds(NotificationDisplayDuration);
			
			// The x here is the slid-in position, so sliding out lands back on the starting x.
			yield return StartCoroutine(AnimateTransformXToPosition(newTransform,
				newTransform.anchoredPosition.x + MoveDirection * newTransform.sizeDelta.x));
            
            // Removed before the restack, so only remaining items move and the new first item
            // slides up to y 0.
            ActiveQueue.Remove(newTransform);

            yield return StartCoroutine(ProcessRemove(newTransform));
            
            // The handler runs only after the remaining items finish sliding up.
            if (itemFinishedHandler != null)
            {
                itemFinishedHandler(newTransform);
            }
		}

        private IEnumerator SetInitialPosition(RectTransform previousTransform, RectTransform currentTransform)
        {
            yield return Yielders.EndOfFrame;
            PositionYToTransform(previousTransform, currentTransform);
        }

        private void PositionYToTransform(RectTransform previousTransform, RectTransform currentTransform)
        {
            currentTransform.anchoredPosition = new Vector2(currentTransform.anchoredPosition.x,
                previousTransform.anchoredPosition.y - previousTransform.sizeDelta.y + Spacing);
        }

        private void PostionActiveTransfoms()
        {
            // The first item stays where it is, and each later item is chained below its
            // predecessor.
            RectTransform previousTransform = ActiveQueue[0];
            for (int i = 1; i < ActiveQueue.Count; i++)
            {
                PositionYToTransform(previousTransform, ActiveQueue[i]);
                previousTransform = ActiveQueue[i];
            }
        }

        IEnumerator ProcessRemove(RectTransform removedTransform)
		{
            // With no items left, nothing moves.
            if (ActiveQueue.Count > 0)
            {
                RectTransform firstTransform = ActiveQueue[0];

                float startPosition = firstTransform.anchoredPosition.y;
                float timer = 0;

                // The timer advances by each frame's delta, so the step length follows the
                // frame time.
                while (timer < NotificationAnimateTime)
                {
                    yield return null;
                    timer += Time.deltaTime;

                    // The first item eases from its starting y toward 0, and the rest are
                    // restacked under it on the same frame.
                    firstTransform.anchoredPosition = new Vector2(firstTransform.anchoredPosition.x,
                        Mathf.LerpUnclamped(startPosition, 0, SlideUpCurve.Evaluate(timer / NotificationAnimateTime)));

                    PostionActiveTransfoms();
                }

                //set to target pos
                firstTransform.anchoredPosition = new Vector2(firstTransform.anchoredPosition.x,
                    Mathf.LerpUnclamped(startPosition, 0, SlideUpCurve.Evaluate(1)));

                PostionActiveTransfoms();
            }
		}

		IEnumerator AnimateTransformXToPosition(RectTransform notification, float targetPosition)
		{
			float startPosition = notification.anchoredPosition.x;
			float timer = 0;

			// With the default linear curve and NotificationAnimateTime 0.5, at timer 0.25 the
			// item is halfway to its target.
			while (timer < NotificationAnimateTime)
			{
				yield return null;
				timer += Time.deltaTime;

				notification.anchoredPosition = new Vector2(
					Mathf.LerpUnclamped(startPosition, targetPosition,
						SlideInCurve.Evaluate(timer / NotificationAnimateTime)), notification.anchoredPosition.y);
			}

			//set to targetPos
			notification.anchoredPosition = new Vector2(
				Mathf.LerpUnclamped(startPosition, targetPosition, SlideInCurve.Evaluate(1)),
				notification.anchoredPosition.y);
		}
	}
}
