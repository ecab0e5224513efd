/*
 * Shows an item or a reward as an icon with an optional quantity badge, and can animate that
 * quantity as a count. Set(IItem) takes the count from the character by archetype id,
 * Set(IInventoryItem) from the item itself, and SetWithReward from the reward. When Start finds an
 * ISelectionHandler above the parent, clicking selectBtn hands it the current item. The counting
 * methods start a coroutine that steps the label between two values over a fixed duration, then
 * sets the final value.
 */
using ServerData.Items;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI.Inventory;
using AlvaTra;
using TMPro;
using VirtualList;

public class ItemDisplay : MonoBehaviour, IViewFor<IItem>
{
    [Header("Item Data")]
    [Space(5)]
    public WebSprite icon;
    public TextMeshProUGUI quantityTxt;
    public UIButton selectBtn;
    public Button clickBtn;
    public Image outlineImg;
    public GameObject quantityGroup;

    public bool animateCount = false;
    public int itemQuantity;

    public ProgressItem progressBar;
    public bool progressAnimate = false;
    public float progressAmount;

    IItem item;
    ServerData.Reward rewardData;

    /// <summary>
    /// Counts below this show an empty label; with the default 2, a count of 1 shows nothing.
    /// </summary>
    public int MinQuantityToShow = 2;

    private void Start()
    {
        // The search starts at the parent, so a handler on this object itself is never picked.
        ISelectionHandler<IItem> selectionHandler = transform.parent.GetComponentInParent<ISelectionHandler<IItem>>();

        if (selectionHandler != null && selectBtn != null)
        {
            selectBtn.ClickComplete.AddListener(() =>
            {
                // Reads the item field when clicked, so later Set calls change what gets selected.
                selectionHandler.HandleSelection(item);
            });
        }

        if(clickBtn != null)
        {
            clickBtn.onClick.AddListener(() =>
            {
            });
        }
    }

    private void ShowItemDetails()
    {
        string descriptTitle = string.Empty;
        string descriptBody = string.Empty;

        if (rewardData != null)
        {
            descriptTitle = "Item Title";
            descriptBody = "This is an awesome item. You will like it!";
        }

        if (item != null)
        {
            descriptTitle = "Item Title";
            descriptBody = "This is an awesome item. You will like it!";
        }

        if (item == null && rewardData == null)
        {
            return;
        }

        HudMessagePanel.Build()
            .Title(descriptTitle)
            .Message(descriptBody)
            .Show();
    }

    public void Set(IItem item)
    {
        this.item = item;
        SetQuantity(Character.Instance.GetItemQuantity(item.ArchetypeId));

        if(quantityGroup != null)
        {
            // Hides the badge after SetQuantity regardless of the count, so this overload shows
            // only the label text.
            quantityGroup.SetActive(false);
        }

        icon.ImageRef = item.Icon;
    }

    public void SetWithReward(ServerData.Reward reward, bool useQuantitySign = false)
    {
        this.rewardData = reward;

        // Without an icon reference, only rewardData is stored and nothing is displayed.
        if (icon != null)
        {
            if (reward.icon != null)
            {
                icon.gameObject.SetActive(true);
                icon.ImageRef = reward.icon;
            }
            else
            {
                icon.gameObject.SetActive(false);
            }

            if (quantityTxt != null && quantityGroup != null)
            {
                quantityGroup.gameObject.SetActive(true);

                if(useQuantitySign)
                {
                    // The format puts a plus sign on positives and a minus on negatives and prints
                    // zero as 0; for example, 5 shows +5 and -3 shows -3.
                    quantityTxt.text = reward.Quantity.ToString("+#;-#;0");
                }
                else
                {
                    itemQuantity = reward.Quantity;

                    // itemQuantity keeps the real value while the label starts at 0.
                    if (animateCount)
                    {
                        quantityTxt.text = "0";
                    }
                    else
                    {
                        quantityTxt.text = itemQuantity.ToString();
                    }
                }
            }
        }
    }

    public void Set(IInventoryItem item)
    {
        this.item = item;
        // Unlike Set(IItem), this keeps the badge state SetQuantity chooses and takes the count
        // from the item rather than the character.
        SetQuantity(item.Quantity);

        icon.ImageRef = item.Icon;
    }

    public void UpdateQuantity()
    {
        // Does nothing until an item has been set.
        if(item != null)
        {
            SetQuantity(Character.Instance.GetItemQuantity(item.ArchetypeId));
        }
    }

    private void SetQuantity(int quantity)
    {
        // The badge is hidden below the threshold but never shown again here; the counting methods
        // are what reactivate it.
        if(quantity < MinQuantityToShow && quantityGroup != null)
        {
            quantityGroup.SetActive(false);
        }

        quantityTxt.text = (quantity >= MinQuantityToShow) ? quantity.ToString() : string.Empty;
    }

    public void CountDownTextAnimation(int startQ, bool hideNum = false)
    {
        if (quantityGroup != null)
        {
            quantityGroup.SetActive(true);
        }

        // Counts down from startQ to 0 over 1.5 seconds.
        StartCoroutine(AnimateTxtNumber(quantityTxt, startQ, 0, 1.5f, hideNum));
    }

    public void StartTextCountingAnimation(int quantity, bool hideNum = false)
    {
        // Prepare the display
        quantityTxt.text = quantity.ToString();
        // The label shows the final value until the coroutine's first frame overwrites it with the
        // count from 0 up, over 0.5 seconds.
        if (quantityGroup != null)
        {
            quantityGroup.SetActive(true);
        }

        // Count up the number
        StartCoroutine(AnimateTxtNumber(quantityTxt, 0, quantity, 0.5f, hideNum));
    }

    // Number Count Animation
    IEnumerator AnimateTxtNumber(TextMeshProUGUI animatingTxt, int startNum, int endNum, float duration, bool hideNum = false)
    {
        float timer = 0f;
        float animationTime = duration;
        // The frame time is read again at every step, so the count follows elapsed time.
        while (timer < animationTime)
        {
            yield return null;

            timer += Time.deltaTime;

            // calculate score on the spot
            float lerpPercent = timer / animationTime;
            // Lerp clamps the fraction and the cast truncates; for example, counting 0 to 10 at
            // fraction 0.55 shows 5. The timer can pass the duration, so the exact end value is
            // written after the loop.
            int score = (int)Mathf.Lerp(startNum, endNum, lerpPercent);
            animatingTxt.text = score.ToString();
        }

        // final score
        animatingTxt.text = endNum.ToString();

        if (quantityGroup != null)
        {
            // With hideNum the badge is hidden once counting ends; otherwise it stays visible.
            quantityGroup.gameObject.SetActive(!hideNum);
        }
    }
}
