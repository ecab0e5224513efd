/*
 * Plays the reward screen shown after a chapter or story claim. PlayAnimation moves the bottom
 * layout, shows the last speaker on one side and lists the rewards, then picks one of two board
 * animations. The final objective of a story gets the slam, where the board scales from 100 down
 * to 1 and the background then shakes. Any other chapter gets the scroll, where a coroutine widens
 * the board frame from 0 to its laid-out width. The back button is wired only while the object is
 * enabled and hands control back to StoryFlowPanel.CloseAfterAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoryFinishPrefab : MonoBehaviour
{
    public PersonTalkPrefab leftPerson;
    public PersonTalkPrefab rightPerson;
    public RectTransform bottomLayout;
    public RectTransform anchorPosition;
    public ItemDisplay itemDisplay;
    public TMPro.TextMeshProUGUI storyTitleTxt;
    public RewardsView rewards;
    public Button backBtn;
    public RectTransform boardFrame;
    /// <summary>
    /// Cached lazily from boardFrame by OnEnable or PlaySlamBoard, whichever runs first.
    /// </summary>
    private GameObject boardFrameGameObject;
    public TMPro.TextMeshProUGUI boardTxt;
    public AnimationCurve animationCurve;
    public SurvivorDetailsArtManager artManager;
    public RectTransform background;
    /// <summary>
    /// Captured at the start of each PlayAnimation as the bottom layout's resting position.
    /// </summary>
    private Vector3 endPosition;
    private float boardWidth;
    
    static readonly LanguageManager.Key CHAPTER_HEADER_NAME_REWARDS =  "CouncilStoryChapterRewardTitle";
    static readonly LanguageManager.Key STORY_HEADER_NAME_REWARDS = "CouncilStoryStoryRewardTitle";
    static readonly LanguageManager.Key COUNCIL_STORY_COMPLETE = "CouncilStoryCompleteTxt";
    static readonly LanguageManager.Key COUNCIL_CHAPTER_COMPLETE = "CouncilChapterCompleteTxt";
    
    void OnEnable()
    {
        if (boardFrameGameObject == null)
            boardFrameGameObject = boardFrame.gameObject;
        artManager.IntroEffect(false, 1.0f);
        // Paired with the RemoveListener in OnDisable, so re-enabling the object does not stack a
        // second Close handler.
        backBtn.onClick.AddListener(Close);
    }

    void OnDisable()
    {
        backBtn.onClick.RemoveListener(Close);
    }

    private void Close()
    {
        StoryFlowPanel.CloseAfterAnimation();
    }

    public void PlayAnimation(IDialogueLine line, List<ServerData.Reward> objRewards, bool showLeftSide,
        bool isFinalObjective = false)
    {
        // The resting position is stored before the layout is snapped to the anchor. Only Y is
        // tweened back, so X and Z keep the anchor's values; the tween waits 1.4 s and lasts 0.5 s
        // with an OutBack ease.
        endPosition = new Vector3(bottomLayout.localPosition.x, bottomLayout.localPosition.y,
            bottomLayout.localPosition.z);
        bottomLayout.localPosition = anchorPosition.localPosition;
        bottomLayout.DOLocalMoveY(endPosition.y, 0.5f).SetDelay(1.4f).SetEase(Ease.OutBack);
        if (showLeftSide == true)
        {
            leftPerson.Show(line, false, PresentationDirection.Left);
            rightPerson.Hide();
        }
        else
        {
            leftPerson.Hide();
            rightPerson.Show(line, false, PresentationDirection.Right);
        }
        rewards.ShowRewards(objRewards, false, 1.5f);
        if (isFinalObjective == true)
        {
            boardTxt.text = COUNCIL_STORY_COMPLETE.Resolved;
            storyTitleTxt.text = STORY_HEADER_NAME_REWARDS.Resolved;
            PlaySlamBoard();
        }
        else
        {
            boardTxt.text = COUNCIL_CHAPTER_COMPLETE.Resolved;
            storyTitleTxt.text = CHAPTER_HEADER_NAME_REWARDS.Resolved;
            PlayScrollBoard();
        }
    }

    public void PlayScrollBoard()
    {
        // The width is read from the current layout before any animation changes sizeDelta, and it
        // becomes the end width of the scroll.
        boardWidth = boardFrame.rect.width;
        var rect = boardFrame.rect;
        rect.width = 0;
        StartCoroutine(AnimateBoard(0,boardWidth));
    }

    public void PlaySlamBoard()
    {
        if (boardFrameGameObject == null)
            boardFrameGameObject = boardFrame.gameObject;
        boardFrameGameObject.SetActive(true);
        // DOTween Append runs the steps one after another: the board shrinks from 100x to normal
        // scale over 0.3 s, and only then does the background shake for 0.8 s with strength 10 and
        // vibrato 10.
        boardFrame.localScale = new Vector3(100,100,100);
        boardFrameGameObject.GetComponent<CanvasGroup>().alpha = 1f;
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(boardFrame.DOScale(1,0.3f));
        mySequence.Append(background.DOShakePosition(0.8f,10,10));
    }

    /// <summary>
    /// Despite the parameter names, the two values are widths in UI units. LerpUnclamped lets the
    /// curve overshoot past the end width: a curve value of 1.1 with an end width of 400 gives 440
    /// for that frame.
    /// </summary>
    private IEnumerator AnimateBoard(float startPerc, float endPerc)
    {
        float timer = 0f;
        float animationTime = 1.5f;
        var rect = boardFrame.rect;
        while (timer < animationTime)
        {
            // Yielding before the timer advances means the first width update happens one frame
            // after the coroutine starts.
            yield return null;
            timer += Time.deltaTime;
            float lerpPercent = animationCurve.Evaluate(timer / animationTime);
        
            rect.width = Mathf.LerpUnclamped(startPerc, endPerc, lerpPercent);
            boardFrame.sizeDelta = new Vector2(rect.width, rect.height);
        }
        var finalLerp = animationCurve.Evaluate(1);
        rect.width = Mathf.LerpUnclamped(startPerc, endPerc, finalLerp);
    }
}
