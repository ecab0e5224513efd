/*
 * Shows a purchase receipt. The header image is hidden, the report's transaction id is printed,
 * and the loot list is cleared and then refilled with one row per spoil.
 */
using UnityEngine;
using TMPro;
using VirtualList;

public class OfferReceiptReportPrefab : MonoBehaviour, VirtualList.IViewFor<Mailbox.MessageDetails>
{
    public WebSprite        headerImg;
    public GameObject       lootGroup;
    public LootListItemPrefab lootPrefab;
    public RectTransform    lootList;
    public TextMeshProUGUI  transactionId;

    public void Set(Mailbox.MessageDetails details)
    {
        headerImg.gameObject.SetActive(false);

        var report = details.GetReport<OfferReceiptReport>();

        transactionId.text = report.transactionId;
        lootList.ClearChildren();
        SetSpoils(report);
    }

    private void SetSpoils(OfferReceiptReport report)
    {
        // A missing or empty spoils array leaves the list empty; each row is a new copy of the
        // loot template, parented without keeping its world position so the list layout places it.
        if (report.spoils != null && report.spoils.Length > 0)
        {
            for (int i = 0; i < report.spoils.Length; ++i)
            {
                ServerData.Reward spoil = report.spoils[i];

                var loot = Instantiate(lootPrefab);
                loot.transform.SetParent(lootList, false);
                loot.Set(spoil, true);
            }
        }
    }
}
