/*
 * Plays a story chapter as a run of dialogue lines, each shown with a speaker on the left or
 * right, and advances one line per press of the continue button. AssignStory hands the story to a
 * StoryFlowController, which tracks the current line. Show then wires the button, slides the
 * bottom panel in and draws the first line. When the controller reports no more lines, End runs
 * the chapter callback and Close hides the view and drops the callback and the button listeners.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class HUDStoryTalk : MonoBehaviour
{
	public RectTransform bottom_container;
	public TMPro.TextMeshProUGUI guideTxt;
    public TMPro.TextMeshProUGUI guideHeaderTxt;
    public GameObject guideTextObject;
	
	public PersonTalkPrefab leftPerson;
	public PersonTalkPrefab rightPerson;
	 
	public RectTransform anchorPosition;
	
	private Vector3 endPosition;
	
	public Button narrativeContinueBtn;
	
	public RectTransform avatarAnimation;
	
	private System.Action onChapterComplete;
	private IStory targetStory;
	private StoryFlowController storyFlowController = new StoryFlowController();

    /// <summary>
    /// Cached in Awake; Show fills it in itself if it is still null when Show runs.
    /// </summary>
    private GameObject myGameObject;

    public void Awake()
    {
	    myGameObject = this.gameObject;
    }

    public void AssignStory(IStory story)
    {
	    targetStory = story;
	    storyFlowController.Set(targetStory);
    }

	public void Show(System.Action onChapterCompleteCallback)
	{
		onChapterComplete = onChapterCompleteCallback;		
		// Close removes all listeners from this button, so each Show has to add this one again.
		narrativeContinueBtn.onClick.AddListener(OnContinue);
		
		if (this.myGameObject == null)
		{
			myGameObject = this.gameObject;
		}
		myGameObject.SetActive(true);
		PlayBottomInAnimation();
		UpdateNarrativeDisplay();
	}

	public void Close()
	{
		if (avatarAnimation != null)
		{
			avatarAnimation.gameObject.SetActive(true);
			myGameObject.SetActive(false);
			// The avatar scales to 1 while its CanvasGroup fades to 0 over the same 0.7 s; this
			// needs a CanvasGroup on that object.
			Sequence s = DOTween.Sequence();
			s.Append(avatarAnimation.DOScale(1, 0.7f));
			s.Join(avatarAnimation.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.7f));
		}
		else
		{
			myGameObject.SetActive(false);
		}
        

		onChapterComplete = null;
		narrativeContinueBtn.onClick.RemoveAllListeners();
	}

	public void PlayBottomInAnimation()
	{
		// The container's laid-out position becomes the target; it jumps to the anchor and only Y
		// tweens back, so X and Z keep the anchor's values.
		endPosition = new Vector3(bottom_container.localPosition.x, bottom_container.localPosition.y, bottom_container.localPosition.z);
		bottom_container.localPosition = anchorPosition.localPosition;

		bottom_container.DOLocalMoveY(endPosition.y, 0.5f, false)
			.SetDelay(0.2f)
			.SetEase(Ease.OutBack);
	}

	public bool HasNarrative()
	{
		return storyFlowController.HasNarrativeToRead();
	}

	public void OnContinue()
	{
		// OnDialogueLineRead moves to the next line and returns false when none is left, which
		// ends the chapter.
		if (storyFlowController.OnDialogueLineRead())
		{
			UpdateNarrativeDisplay();
		}
		else
		{
			End();
		}
	}

	private void UpdateNarrativeDisplay()
	{
		IDialogueLine currentDialogLine = storyFlowController.GetCurrentDialogLine();
		PresentationDirection currentPresentationSide = storyFlowController.GetPresentationSide();
		bool isSpeakerNew = storyFlowController.IsNewOrDifferentSpeaker();

		switch (currentPresentationSide)
		{
			case PresentationDirection.Left:
				leftPerson.Show(currentDialogLine, isSpeakerNew, currentPresentationSide);
				rightPerson.Hide();
				break;
			case PresentationDirection.Right:
				leftPerson.Hide();
				rightPerson.Show(currentDialogLine, isSpeakerNew, currentPresentationSide);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		// The guide box appears only on the last line and only when there is guide text; on every
		// other line it is hidden.
		if (storyFlowController.IsLastLineToRead() && storyFlowController.GetCurrentGuideText() != string.Empty)
		{
			// Use the current title if available, falling back to ObjectiveHeader
			string title = storyFlowController.GetCurrentTitle();
			if (title == null || title == string.Empty)
			{
				title = LanguageManager.Get("ObjectiveHeader");
			}
			if (guideHeaderTxt != null)
			{
				guideHeaderTxt.text = title;
			}

			if (guideTxt != null && guideTextObject != null)
			{
				guideTxt.text = storyFlowController.GetCurrentGuideText();
				guideTextObject.SetActive(true);
			}
		}
		else if (guideTextObject != null)
		{
			guideTextObject.SetActive(false);
		}
	}

	public void End()
	{
		// The callback has to run before Close, because Close sets it to null.
		onChapterComplete?.Invoke();
		Close();
	}
}
