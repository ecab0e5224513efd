/*
 * Static helpers that build popups through the ConfirmationPopupPanel fluent builder and route
 * purchase flows. The cheat confirm, shown in god mode, merges both cost lists. On confirm it
 * walks them one by one, asking the server to grant whatever the character lacks. The UI stays
 * locked during the walk and is unlocked before onClick runs.
 */
using AlvaTra;
using ServerData.Commerce;
using System.Collections;
using System.Collections.Generic;
using UI.Commerce;
using UnityEngine;
using UnityEngine.Events;
using ServerData.Items;

public static class PopupUtility
{
    public static void ShowItemUsePopup(IItem item,string confirmText, System.Action onConfirmCallback)
    {
        // The callback is wrapped so a null callback just closes the popup.
        ConfirmationPopupPanel.Build().Title(item.Name).Message(item.Description).ConfirmText(confirmText).OnConfirm(() =>
        {
            if (onConfirmCallback != null)
            {
                onConfirmCallback();
            }
        }).Show();
    }

    public static void ShowUsePremiumCurrencyPopup(ICommerceCost premiumCost, UnityAction onClick, string actionString = "")
    {
        // With Amount 50, Name "Gold" and actionString " to finish", the message reads "Spend 50
        // Gold to finish?".
        ConfirmationPopupPanel.Build().Title("Purchase Confirmation").Message("Spend " + premiumCost.Amount + " " + premiumCost.Name + actionString + "?").OnConfirm(() =>
        {
            if (onClick != null)
                onClick();
        }).Show();
    }    

    public static void ShowPurchaseFailedPopup(string reason)
    {
        ConfirmationPopupPanel.Build().Title("Purchase Unsuccessful").Message("Reason: " + reason).Show();
    }

    public static void ShowPurchasePopupPanel(ICommerceCost buyingCost, UnityAction onClick)
    {
        // If the panel is not found, nothing is shown and onClick never runs.
        var popup = UIMgr.Instance.FindPanel<PurchasePopupPanel>();
        if(popup!=null)
        {
            popup.ShowPurchasePanel(buyingCost, onClick);
            UIMgr.Instance.GotoPanel(typeof(PurchasePopupPanel));
        }        
    }

    public static void ShowPurchasePopupPanel(IList<ICommerceCost> costs, UnityAction onClick)
    {
        // The first cost whose item is a premium-currency resource is chosen; if none matches,
        // null is passed to the single-cost overload.
        ICommerceCost premiumCost = null;
        for (int i = 0; i < costs.Count; i++)
        {
            var resourceDesc = costs[i].Item as ResourceDescription;
            if (resourceDesc != null)
            {
                if (resourceDesc.IsPremiumCurrency)
                {
                    premiumCost = costs[i];
                    break;
                }
            }
        }

        ShowPurchasePopupPanel(premiumCost, onClick);

    }

    public static void ShowCheatConfirm(IList<ICommerceCost> costs, IList<ICommerceCost> associatedCosts, UnityAction onClick)
    {
        var builder = ConfirmationPopupPanel.Build().Title("Cheat?!")
                .Message("Would you like to cheat?");

        // Outside god mode, the popup shows only the title and message with no confirm action
        // attached.
        if (Character.Instance.GodMode)
        {
            var allCosts = new List<ICommerceCost>();
            
            if (costs != null)
            {
                allCosts.AddRange(costs);
            }

            if (associatedCosts != null)
            {
                allCosts.AddRange(associatedCosts);
            }

            builder.UseBigConfirm(false);
            builder.ConfirmText("Confirm");
            builder.OnConfirm(() =>
                {
                    RecursiveGiveCheat(allCosts, 0, onClick);
                });
        }

        builder.Show();
    }

    public static void ShowNotAvaliablePopup()
    {
        var builder = ConfirmationPopupPanel.Build().Title("Item Not Available")
                .Message("This item has not yet been made available for purchase. Check the Market again in a future update!");

        builder.Show();
    }

    static void RecursiveGiveCheat(IList<ICommerceCost> costs, int index, UnityAction onClick)
    {
        // The walk advances only from this call or from the server's success callback, so grants
        // are requested one at a time and in list order.
        var nextIndex = index + 1;
        // Once every cost is handled, the UI is unlocked and onClick runs; an empty list reaches
        // this step immediately.
        if (index >= costs.Count)
        {
            UIMgr.Instance.IsUILocked = false;
            onClick();
        }
        else
        {
            UIMgr.Instance.IsUILocked = true;
            if (Character.Instance.CanAffordCost(costs[index]))
            {
                // A cost the character can already afford needs no grant and moves straight to the
                // next one.
                RecursiveGiveCheat(costs, nextIndex, onClick);
            }
            else
            {
                // The requested amount is the shortfall: a cost of 100 with 30 held asks for 70.
                // On error the walk stops there, and onClick is not called.
                NetMsg.Get("admin/give")
                .OnSuccess(response =>
                {
                    RecursiveGiveCheat(costs, nextIndex, onClick);
                })
                .OnError(ErrorPanel.DoStandardErrorUnlockUI)
                .Param("symbol", costs[index].Symbol)
                .Param("amount", costs[index].Amount - Character.Instance.GetResourcesForCost(costs[index]))
                .Send();
            }
        }
    }
}
