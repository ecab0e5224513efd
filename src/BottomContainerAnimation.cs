/*
 * Slides a bottom UI layout between its resting position and the vertical position of a start
 * anchor, either instantly or with DOTween OutBack easing. The resting position is taken from the
 * layout's current position the first time SetOriginalPosition records it.
 */
using UnityEngine;
using DG.Tweening;

public class BottomContainerAnimation : MonoBehaviour {

	public RectTransform bottomLayout;
	public RectTransform startAnchor;

	/// <summary>
	/// Holds the resting position. SetOriginalPosition treats this initial value as meaning that no
	/// position has been recorded yet.
	/// </summary>
	Vector2 endPosition = new Vector2(12345, 12345);

	public void Start(){


	}

	public void SetBack () {
		
		SetOriginalPosition();
		bottomLayout.anchoredPosition = new Vector2(bottomLayout.anchoredPosition.x, endPosition.y);
	}

	public void SetOut () {
		SetOriginalPosition();

		bottomLayout.anchoredPosition = new Vector2(bottomLayout.anchoredPosition.x, startAnchor.anchoredPosition.y);
	}

	/// <summary>
	/// Records only once. Later calls keep the first captured position, so the first call must
	/// happen while the layout is at rest.
	/// </summary>
	public void SetOriginalPosition () {
		if (endPosition.x == 12345 && endPosition.y == 12345) {
			endPosition = new Vector2(bottomLayout.anchoredPosition.x, bottomLayout.anchoredPosition.y);
		}
	}

	public void SlideOut (float interval = 0.5f, float delay = 0f) {
		SetOriginalPosition();
		bottomLayout.DOAnchorPosY(startAnchor.anchoredPosition.y, interval).SetDelay(delay).SetEase(Ease.OutBack);
	}

	public void SlideIn (float interval = 0.5f, float delay = 0f) {
		bottomLayout.DOAnchorPosY(endPosition.y, interval).SetDelay(delay).SetEase(Ease.OutBack);
	}
}
