/*
 * Plays the reward reveal popup: a crate drops into place and shakes the background, then either
 * spreads reward items out to preset slots or pops a council card out of the crate. Rewards come
 * in directly through OpenWithRewards or asynchronously through OpenForAsyncRewards. On the async
 * path, a RewardsBuffer collects RewardProvisionedEvent payloads, and a coroutine waits on
 * WaitForFullBufferOrTimeout until enough events arrive or the timeout passes; it then either
 * shows the collected rewards or closes. OnExit destroys the spawned items, stops the wait and
 * unsubscribes the buffer, so each opening starts from an empty item list. The optional
 * closeAction runs once, through OnCloseThisPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

/// <summary>
/// React to reward event.
/// </summary>
public class RewardProvisionedEvent : Core.Utility.GameEvents.GameEvent
{
    /// <summary>
    /// The whole list is appended to the buffer's rewards when the event is received.
    /// </summary>
    public IList<ServerData.Reward> Rewards;
}

/// <summary>
/// Accumulate reward events and report when the target count is reached.
/// </summary>
public class RewardsBuffer
{
    /// <summary>
    /// Counts events, not rewards: the buffer is satisfied after this many RewardProvisionedEvents,
    /// however many rewards each one carries.
    /// </summary>
    private int targetCount;
    private int eventCount;
    /// <summary>
    /// Read by WaitForAsyncRewards once the wait ends, and handed to SetRewards.
    /// </summary>
    public List<ServerData.Reward> rewards = new List<ServerData.Reward>();

    // pass in the count and start listening to the events
    public RewardsBuffer(int targetCount)
    {
        this.targetCount = targetCount;
        // Subscribing in the constructor means every buffer stays listening until Clear runs;
        // ClearRewardsBuffer is the only place in the panel that calls it.
        Core.Utility.GameEvents.GameEventManager.AddListener<RewardProvisionedEvent>(TakeRewardIfMatch);
    }

    public void Clear()
    {
        // Only unsubscribes; the collected rewards and the event count are left as they are.
        Core.Utility.GameEvents.GameEventManager.RemoveListener<RewardProvisionedEvent>(TakeRewardIfMatch);
    }

    // we have enough events in the buffer
    public bool IsSatisfied
    {
        // With a target of 2, one event holding 3 rewards still leaves this false.
        get { return eventCount >= targetCount; }
    }

    // add an event's rewards to the buffer
    private void TakeRewardIfMatch(RewardProvisionedEvent attachmentEvent)
    {
        // Every RewardProvisionedEvent raised while subscribed is counted and its rewards
        // appended, whatever it contains.
        eventCount++;
        rewards.AddRange(attachmentEvent.Rewards);
    }
}

/// <summary>
/// Like WaitForSecondsRealtime but ends before the time is up if enough events are catured.
/// </summary>
public class WaitForFullBufferOrTimeout : WaitForSecondsRealtime
{
    private RewardsBuffer buffer;

    public WaitForFullBufferOrTimeout(float realSecondsFromNow, RewardsBuffer buffer)
        : base(realSecondsFromNow)
    {
        this.buffer = buffer;
    }

    public override bool keepWaiting
    {
        get
        {
            // Stops at whichever comes first: with a 5 s timeout and the last needed event
            // arriving at 2 s, the wait ends at 2 s; with no events it ends when the real-time
            // timer runs out.
            return !buffer.IsSatisfied && base.keepWaiting;
        }
    }
}

/// <summary>
/// For By different situtation, give player a handling animation for their item
/// </summary>
public class ExcitingPanel : UIPanel
{
    #region Public Variables
    //Control UI animation
    public enum AfterBoxAnimation { ShowReward, ShowUnlockItem }
    public WebSprite boxIcon;

    //Button
    public Button boxBtn;

    //close panel
    public Button closeBtn;

    //Animation relevant
    [Header("Animation Setting")]
    public AnimationCurve animationCurve;
    /// <summary>
    /// Length in seconds of each item's flight from startPosition to its slot in
    /// AnimateCollectible.
    /// </summary>
    public float animationDuration;
    public AnimationCurve boxDropCurve;
    public float boxDropDuration;
    public Vector3 lessItemScale;
    /// <summary>
    /// Pause after the crate lands before the reveal step starts; it is measured with
    /// WaitForSeconds, so it follows scaled time.
    /// </summary>
    public float waitingSeconds;

    //Set all Items position information
    [Header("Set Items Default")]
    public RectTransform startPosition;
    /// <summary>
    /// One slot per reward item by index; items past the end of this array get no flight in
    /// BoxClick and no effects in afterAllAnimationDone.
    /// </summary>
    public RectTransform[] endPositions;
    /// <summary>
    /// Used as anchorMin, anchorMax and pivot of every spawned item, so startPosition and the slot
    /// positions are read in that anchor space.
    /// </summary>
    public Vector2 anchorVector;
    public RectTransform boxDropPosition;
    public RectTransform boxEndPosition;

    //Promotion Animation
    [Header("Promotion Animation")]
    public PromotionAnimationPrefab promotionPrefab;

    //Main Panel
    [Header("In Game Objects")]
    public GameObject container;
    public RectTransform background;
    public ExcitingItem itemPrefab;

    [Header("Art Pointers")]
    public SurvivorDetailsArtManager artManager;

    /// <summary>
    /// Set by OpenWithRewards to the array it was given.
    /// </summary>
    public ServerData.Reward[] rewardsData;
    #endregion
    #region Puvlic Properties
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Confirmations; } }
    #endregion

    #region Private Variables
    /// <summary>
    /// One-shot callback, cleared in OnCloseThisPanel before it is invoked.
    /// </summary>
    private System.Action closeAction;
    /// <summary>
    /// Items spawned for the current opening; OnExit destroys their GameObjects and empties the
    /// list.
    /// </summary>
    private List<ExcitingItem> rewardsList = new List<ExcitingItem>();
    /// <summary>
    /// Kept so OnExit can stop a pending async wait when the panel closes early.
    /// </summary>
    private Coroutine asyncCoroutine;
    private RewardsBuffer rewardsBuffer;
    private static readonly ImageRef CRATE_IMG_NORMAL = new ImageRef("/rewards/crate.png");
    private static readonly ImageRef CRATE_IMG_GLOW = new ImageRef("/rewards/crate_glow.png");
    #endregion
    #region Public Methods
    private void SetupBasicUI()
    {
        closeBtn.onClick.AddListener(OnCloseThisPanel);
        boxBtn.onClick.AddListener(BoxClick);
    }

    private void Start()
    {
        SetupBasicUI();
    }

    public void OnCloseThisPanel()
    {
        Close();

        // run one-shot closeAction
        var action = closeAction;
        if (action != null)
        {
            // Clearing the field before invoking keeps a callback from running twice, and it lets
            // the action open the panel again with a new closeAction without that new callback
            // being wiped.
            closeAction = null;
            action();
        }
    }

    public void doingAnimation()
    {
        // The integer Range excludes its upper bound, so this spawns 1 to 9 preview items.
        var numOfItem = UnityEngine.Random.Range(1, 10);

        for (var i = 0; i < numOfItem; i++)
        {
            var oEp = Instantiate(itemPrefab.gameObject).GetComponent<ExcitingItem>();
            oEp.transform.SetParent(container.GetComponent<RectTransform>(), false);
            rewardsList.Add(oEp);

            // Preview items all get the fixed quantity 10 and no reward data.
            oEp.itemQuantity = 10;
            oEp.quantityTxt.text = string.Empty;
            oEp.animateCount = true;

            //With special promotion data, change the prefab and reset for specific event
            if (oEp.clickBtn != null)
            {
                oEp.clickBtn.onClick.AddListener(
                    () =>
                    {
                        // Clicking a preview item opens the panel again and plays the promotion
                        // animation.
                        Open();
                        promotionPrefab.StartPromotionAnimation();
                    }
                );
            }
            SetEachItemTransform(oEp.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Only for check panel animation
    /// </summary>
    public static void OpenWithAnimationOnly()
    {
        var panel = UIMgr.Instance.FindPanel<ExcitingPanel>();
        panel.Open();
        panel.doingAnimation();
        panel.BoxDropRewardAnimation();
    }

    /// <summary>
    /// when promote a councilMember, run this
    /// </summary>
    public static void OpenWithCouncilPromotion(Council councilM)
    {
        var panel = UIMgr.Instance.FindPanel<ExcitingPanel>();
        panel.Open();
        panel.promotionPrefab.ResetLayout();
        // The portrait is assigned before the promotion animation starts, so the card first
        // appears with this council member's image.
        panel.promotionPrefab.itemPrefab.icon.ImageRef = councilM.fullBodyPortrait.imageRef;
        panel.promotionPrefab.StartPromotionAnimation();
    }

    /// <summary>
    /// Union all rewards, and display in one animation
    /// </summary>
    public static void OpenWithRewards(ServerData.Reward[] rewards, Action closeAction = null)
    {
        var panel = UIMgr.Instance.FindPanel<ExcitingPanel>();
        panel.rewardsData = rewards;
        // Items are built and placed at startPosition before Open and the crate drop; BoxClick
        // later moves them out to their slots.
        panel.SetRewards(rewards);
        panel.closeAction = closeAction;
        panel.Open();
        panel.BoxDropRewardAnimation();
    }

    /// <summary>
    /// Displays rewards, but first waits for them to come in via RewardEvents.
    /// If they don't come in before the timeout, then it closes the panel.
    /// </summary>
    public static void OpenForAsyncRewards(int count, float timeout, Action closeAction = null)
    {
        var panel = UIMgr.Instance.FindPanel<ExcitingPanel>();
        panel.closeAction = closeAction;
        panel.Open();
        // SetupAsync replaces any earlier buffer, so only one reward listener is active for the
        // panel.
        panel.SetupAsync(count, timeout);
    }

    private void SetupAsync(int count, float timeout)
    {
        // Unsubscribes any previous buffer first; otherwise its listener would go on collecting
        // events.
        ClearRewardsBuffer();
        rewardsBuffer = new RewardsBuffer(count);
        asyncCoroutine = StartCoroutine(WaitForAsyncRewards(timeout));
    }

    private void ClearRewardsBuffer()
    {
        if (rewardsBuffer != null)
        {
            rewardsBuffer.Clear();
            rewardsBuffer = null;
        }
    }

    public void BoxDropRewardAnimation()
    {
        var movePanel = boxBtn.gameObject.GetComponent<RectTransform>();
        // Resets the crate to its drop start so each opening replays the full fall.
        movePanel.anchoredPosition = boxDropPosition.anchoredPosition;
        boxBtn.enabled = true;
        // The close button stays hidden until afterAllAnimationDone shows it.
        closeBtn.gameObject.SetActive(false);
        StartCoroutine(DropCollectionBox(movePanel, boxEndPosition.anchoredPosition, boxEndPosition.localScale, AfterBoxAnimation.ShowReward));
        promotionPrefab.ResetLayout();
        promotionPrefab.ResetStats();
    }

    /// <summary>
    /// Use this function to unlock an councilM
    /// </summary>
    public static void OpenWithUnlockCouncil(Council councilM)
    {
        var panel = UIMgr.Instance.FindPanel<ExcitingPanel>();
        panel.Open();
        panel.promotionPrefab.ResetLayout();
        panel.promotionPrefab.ResetStats();
        panel.promotionPrefab.itemPrefab.icon.ImageRef = councilM.fullBodyPortrait.imageRef;

        if (panel.promotionPrefab.rarityContainer != null)
        {
            panel.promotionPrefab.rarityContainer.gameObject.SetActive(true);
        }

        // The unlock path sets this flag on the promotion prefab before the crate drop.
        panel.promotionPrefab.unlockCouncil = true;
        panel.BoxDropUnlockAnimation();
    }

    public void BoxDropUnlockAnimation()
    {
        var movePanel = boxBtn.gameObject.GetComponent<RectTransform>();
        movePanel.anchoredPosition = boxDropPosition.anchoredPosition;
        boxBtn.enabled = true;
        closeBtn.gameObject.SetActive(false);
        StartCoroutine(DropCollectionBox(movePanel, boxEndPosition.anchoredPosition, boxEndPosition.localScale, AfterBoxAnimation.ShowUnlockItem));
    }
    #endregion
    #region Protected Methods
    protected override void OnEnter()
    {
        base.OnEnter();
        // Undoes what earlier runs left behind: WaitForAsyncRewards hides the crate, and BoxClick
        // and CardJumpOfBox switch it to the glow image.
        boxBtn.gameObject.SetActive(true);
        artManager.IntroEffect(false, 1f);
        boxIcon.ImageRef = CRATE_IMG_NORMAL;
    }

    protected override void OnExit()
    {
        base.OnExit();
        var numOfItem = rewardsList.Count;
        for (var i = 0; i < numOfItem; i++)
        {
            var oEp = rewardsList[i];
            Destroy(oEp.gameObject);
        }
        promotionPrefab.ResetLayout();
        promotionPrefab.ResetStats();
        rewardsList.Clear();
        // Stopping the wait and clearing the buffer on exit keeps a closed panel from showing
        // rewards or running closeAction later.
        if (asyncCoroutine != null)
        {
            StopCoroutine(asyncCoroutine);
            asyncCoroutine = null;
        }
        ClearRewardsBuffer();
    }
    #endregion

    #region Private Methods
    public void SetRewards(IList<ServerData.Reward> rewards)
    {
        // A null list adds no items, so BoxClick then finds zero items and goes straight to
        // afterAllAnimationDone.
        if (rewards == null)
        {
            return;
        }
        var numOfItem = rewards.Count;
        for (var i = 0; i < numOfItem; i++)
        {
            var reward = rewards[i];
            var oEp = Instantiate(itemPrefab.gameObject).GetComponent<ExcitingItem>();
            oEp.transform.SetParent(container.GetComponent<RectTransform>(), false);
            rewardsList.Add(oEp);
            SetEachItemTransform(oEp.GetComponent<RectTransform>());

            oEp.animateCount = true;
            oEp.SetWithReward(reward, false);

            // Manual rewards tied to a council member show the member's portrait and a progress
            // bar toward the next promotion.
            if (reward.Item is ManualArchetype)
            {
                var surver = Character.Instance.FindCouncilMemberByManualArchetype(reward.Item as ManualArchetype);
                if (surver != null)
                {
                    // The bar runs from the count before this reward to the next promotion cost:
                    // owning 12 after a reward of 5 with a cost of 10 gives old 7, final 10, and
                    // since 12 ≥ 10 the item is drawn full, outlined green and marked unlockable.
                    var nextMedal = surver.NextPromotionCost;
                    var useQuantity = Character.Instance.GetItemQuantity(reward.Item);
                    var oldQuantity = useQuantity - (int)reward.Quantity;
                    var finalQuantity = nextMedal.Amount;
                    oEp.progressBar.gameObject.SetActive(true);
                    oEp.icon.ImageRef = surver.portrait;
                    oEp.particleDot.gameObject.SetActive(false);

                    //Show unlocking council unlock process
                    if (surver.rarity < 6)
                    {
                        if (finalQuantity <= useQuantity)
                        {
                            oEp.progressBar.SetProgressBarWithNums(oldQuantity, finalQuantity);
                            oEp.progressAmount = 1f;
                            oEp.outlineImg.color = Color.green;
                            oEp.unlockable = true;
                        }
                        else
                        {
                            if (useQuantity < finalQuantity)
                            {
                                oEp.progressBar.SetProgressBarWithNums(oldQuantity, finalQuantity);
                                // Fill fraction of the bar: 7 owned of a cost of 10 gives 0.7.
                                float amount = ((float)useQuantity / (float)finalQuantity);
                                if (amount > 1f)
                                {
                                    amount = 1f;
                                }
                                oEp.progressBar.SetProgressBarWithNums(oldQuantity, finalQuantity);
                                oEp.progressAmount = amount;
                            }
                        }
                    }
                    else
                    {
                        if (useQuantity < finalQuantity)
                        {
                            oEp.progressBar.SetProgressBarWithNums(oldQuantity, finalQuantity);
                            float amount = ((float)useQuantity / (float)finalQuantity);
                            if (amount > 1f)
                            {
                                amount = 1f;
                            }
                            oEp.progressBar.SetProgressBarWithNums(oldQuantity, finalQuantity);

                            oEp.progressAmount = amount;
                        }
                    }
                }
                else
                {
                    // No council member matches this manual, so the item's click button is turned
                    // off.
                    oEp.clickBtn.enabled = false;
                }
            }
        }
    }
    private void BoxClick()
    {
        boxIcon.ImageRef = CRATE_IMG_GLOW;

        var numOfItem = rewardsList.Count;
        for (var i = 0; i < numOfItem; i++)
        {
            var oEp = rewardsList[i];
            // Items beyond the number of slots stay at startPosition.
            if (i < endPositions.Length)
            {
                var scaleTo = endPositions[i].localScale;
                // With fewer than 3 items, every item uses lessItemScale instead of its slot's
                // scale; with 3 or more, each takes its slot's own scale.
                if (rewardsList.Count < 3)
                {
                    scaleTo = lessItemScale;
                }
                // Each flight ends by calling afterAllAnimationDone, so that method runs once per
                // finished item, not once for the whole set.
                StartCoroutine(AnimateCollectible(oEp, endPositions[i].anchoredPosition, scaleTo));
            }
        }
        // With no items, no flight coroutine runs, so this call is the only way the close button
        // appears.
        if (numOfItem == 0)
        {
            afterAllAnimationDone();
        }
    }
    private void SetEachItemTransform(RectTransform itemTransform)
    {
        itemTransform.anchorMin = anchorVector;
        itemTransform.anchorMax = anchorVector;
        itemTransform.pivot = anchorVector;
        // Every item starts at startPosition's position and scale, in the anchor space set just
        // above.
        itemTransform.anchoredPosition = startPosition.anchoredPosition;
        itemTransform.localScale = startPosition.localScale;
    }

    private void afterAllAnimationDone()
    {
        boxBtn.enabled = false;
        closeBtn.gameObject.SetActive(true);

        // Items past the number of slots get no particles, bar update, count animation or shake.
        for (var i = 0; i < rewardsList.Count; i++)
        {
            var item = rewardsList[i];
            if (i < endPositions.Length)
            {
                if (item.unlockable)
                {
                    item.particleDot.gameObject.SetActive(true);
                    item.PlayUnlockingAnimation();
                }

                // Fills the bar to the stored fraction, passing whether the bar object is active.
                item.progressBar.SetProgressBarWithPerc(item.progressAmount, item.progressBar.gameObject.activeSelf);
                var quantityNow = item.itemQuantity;
                var useTime = false;
                item.StartTextCountingAnimation(quantityNow, useTime);

                //"Shake" animation by using Dotween
                item.transform.DOShakePosition(30f, 5f, 2, 50f);
            }
        }
    }
    #endregion
    #region Coroutines
    //The box that contains rewards
    //description: drop collection box then shake it
    private IEnumerator DropCollectionBox(RectTransform dropBox, Vector2 targetPosition, Vector3 targetScale, AfterBoxAnimation followingAnimation)
    {
        Vector2 startPos = dropBox.anchoredPosition;
        Vector3 startScale = dropBox.localScale;

        var timer = 0.0f;
        var animationTime = boxDropDuration;

        // The frame time is read again at every step, so the duration follows elapsed time.
        while (timer < animationTime)
        {
            // Yielding first means each step adds a real frame's Time.deltaTime, which is scaled
            // time.
            yield return null;

            timer += Time.deltaTime;

            // The curve is sampled at elapsed/duration, for example 0.3 s of 0.6 s samples it at
            // 0.5, and LerpUnclamped lets curve values above 1 push the crate past its target for
            // an overshoot.
            var lerpPercent = boxDropCurve.Evaluate(timer / animationTime);
            dropBox.anchoredPosition = Vector2.LerpUnclamped(startPos, targetPosition, lerpPercent);
            dropBox.localScale = Vector3.LerpUnclamped(startScale, targetScale, lerpPercent);
        }

        // The loop usually ends with the timer past the duration, so the crate is snapped to the
        // curve's value at exactly 1.
        var finalLerp = boxDropCurve.Evaluate(1.0f);
        dropBox.anchoredPosition = Vector2.LerpUnclamped(startPos, targetPosition, finalLerp);
        dropBox.localScale = Vector3.LerpUnclamped(startScale, targetScale, finalLerp);

        // The background shake and then the waitingSeconds pause follow the landing.
        background.transform.DOShakePosition(0.5f, 10.0f, 50, 50.0f);
        yield return new WaitForSeconds(waitingSeconds);

        //Start to unlock everything what inside the box
        if (followingAnimation == AfterBoxAnimation.ShowReward)
        {
            // The reward path reveals the items without a click; the crate button's listener calls
            // the same BoxClick.
            BoxClick();
        }
        else if (followingAnimation == AfterBoxAnimation.ShowUnlockItem)
        {
            CardJumpOfBox();
        }
    }

    private void CardJumpOfBox()
    {
        promotionPrefab.transform.localScale = startPosition.localScale;
        // The card starts at the item start point, then moves to its default position as the
        // sequence plays.
        promotionPrefab.transform.localPosition = startPosition.localPosition;

        var movePanel = boxBtn.gameObject.GetComponent<RectTransform>();

        Sequence showItemSequence = DOTween.Sequence();

        //Step 1: Box Shake
        showItemSequence.Append(movePanel.DOShakePosition(2.5f, 2f, 50, 70.0f));

        // The crate switches to the glow image after the 2.5 s shake, just before the card moves.
        showItemSequence.AppendCallback(delegate
        {
            boxIcon.ImageRef = CRATE_IMG_GLOW;
        });

        //Step 2:Card Jump Out
        showItemSequence.Append(promotionPrefab.transform.DOLocalMove(promotionPrefab.defaultPosition, 0.5f, false));
        // Join runs the scale-up and then the fade alongside the card's move, all over the same
        // 0.5 s.
        showItemSequence.Join(promotionPrefab.transform.DOScale(promotionPrefab.standardScale, 0.5f));

        //Set Ui Alpha
        showItemSequence.Join(promotionPrefab.GetComponent<CanvasGroup>().DOFade(1.0f, 0.5f));

        //Floating item txt
        showItemSequence.InsertCallback(3f, delegate
        {
            // InsertCallback places this at the 3 s mark of the sequence, where the 2.5 s shake
            // plus the 0.5 s jump-out end; the close button only appears at that point.
            promotionPrefab.FloatItemTxt();
            closeBtn.gameObject.SetActive(true);
        });

        //Play Animation
        showItemSequence.Play();
    }

    //The items that inside the box
    //description: animate each item become visible and move to the setted position
    private IEnumerator AnimateCollectible(ExcitingItem oneItem, Vector2 targetPosition, Vector3 targetScale)
    {
        var itemRect = oneItem.GetComponent<RectTransform>();

        Vector2 startPos = itemRect.anchoredPosition;
        // The start scale comes from startPosition, not from the item's current scale.
        Vector3 startScale = startPosition.localScale;

        var timer = 0.0f;
        var animationTime = animationDuration;

        while (timer < animationTime)
        {
            yield return null;

            timer += Time.deltaTime;

            var lerpPercent = animationCurve.Evaluate(timer / animationTime);
            itemRect.anchoredPosition = Vector2.LerpUnclamped(startPos, targetPosition, lerpPercent);
            itemRect.localScale = Vector3.LerpUnclamped(startScale, targetScale, lerpPercent);
        }

        var finalLerp = animationCurve.Evaluate(1.0f);
        itemRect.anchoredPosition = Vector2.LerpUnclamped(startPos, targetPosition, finalLerp);
        itemRect.localScale = Vector3.LerpUnclamped(startScale, targetScale, finalLerp);

        // Runs once for each item whose flight has finished.
        afterAllAnimationDone();
    }

    //The Shake animation
    private IEnumerator ShakePanel(float shakeAmount)
    {
        var timer = 0.0f;
        var animationTime = 0.2f;

        Vector3 originalPos = GetComponent<RectTransform>().localPosition;

        while (timer < animationTime)
        {
            yield return null;

            timer += Time.deltaTime;

            // Each frame moves the panel to a random offset within shakeAmount of its starting
            // local position for 0.2 s, then the line after the loop puts it back.
            GetComponent<RectTransform>().localPosition = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
        }

        GetComponent<RectTransform>().localPosition = originalPos;
    }

    /// <summary>
    /// Waits for either the full rewards buffer or a timeout before continuing
    /// with the reward panel.
    /// </summary>
    /// <param name="timeout">the maximum number of real seconds to wait</param>
    private IEnumerator WaitForAsyncRewards(float timeout)
    {
        // The crate is hidden while rewards are pending.
        boxBtn.gameObject.SetActive(false);

        // Waits in real seconds and ends early once the buffer has enough events.
        yield return new WaitForFullBufferOrTimeout(timeout, rewardsBuffer);

        boxBtn.gameObject.SetActive(true);

        if (rewardsBuffer.IsSatisfied)
        {
            SetRewards(rewardsBuffer.rewards);
            BoxDropRewardAnimation();
        }
        else
        {
            // On timeout the panel closes, and any closeAction runs through OnCloseThisPanel.
            OnCloseThisPanel();
        }
    }
    #endregion
}
