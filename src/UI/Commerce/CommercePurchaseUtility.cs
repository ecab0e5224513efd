/*
 * Decides how a purchase proceeds for a character and a list of costs. It either runs onPurchase
 * or shows a popup that may run it later. The checks are tried in order: affordable, god mode,
 * convertible to a premium resource, containing a premium resource, and otherwise not available.
 */
using System;
using UnityEngine.Events;
using System.Collections.Generic;
using UI.FloatyText;
using ServerData.Commerce;

namespace UI.Commerce
{
    public static class CommercePurchaseUtility
    {
        public static void StartPurchase(Character character, IList<ICommerceCost> costs, UnityAction onPurchase, string actionContext = "")
        {
            // When the character can afford it, a premium-currency cost asks for confirmation
            // first, and any other cost runs onPurchase at once.
            if (CharacterCanAfford(character, costs))
            {
                ICommerceCost cost = GetPremiumCurrencyCost(costs);
                if (cost != null)
                {
                    PopupUtility.ShowUsePremiumCurrencyPopup(cost, onPurchase, actionContext);
                }
                else
                {
                    onPurchase();
                }
            }
            else if (character.GodMode)
            {
                // God mode is reached only when the character cannot afford the costs. It confirms
                // through the cheat popup.
                PopupUtility.ShowCheatConfirm(costs, null, onPurchase);
            }
            else if (CommerceConversionUtility.CanConvertToPremiumResource(costs))
            {
                PurchasePopupPanel panel = UIMgr.Instance.FindPanel<PurchasePopupPanel>();
                // If the panel is not found, nothing is shown and onPurchase is not called.
                if (panel != null)
                {
                    // Both branches pass equivalent text, except that a null context becomes
                    // String.Empty.
                    if (string.IsNullOrEmpty(actionContext))
                    {
                        panel.ShowExchangePanel(costs, onPurchase, String.Empty);
                    }
                    else
                    {
                        panel.ShowExchangePanel(costs, onPurchase, actionContext);
                    }
                    UIMgr.Instance.GotoPanel(typeof(PurchasePopupPanel));
                }
            }
            else if (CommerceConversionUtility.HasPremiumResource(costs))
            {
                PopupUtility.ShowPurchasePopupPanel(costs, onPurchase);
            }
            else
            {
                PopupUtility.ShowNotAvaliablePopup();
            }
        }

        /// <summary>
        /// Null or empty costs count as affordable. The scan stops at the first cost the character
        /// cannot afford.
        /// </summary>
        public static bool CharacterCanAfford(Character character, IList<ICommerceCost> costs)
        {
            if (costs != null)
            {
                for (int i = 0; i < costs.Count; i++)
                {
                    if (!character.CanAffordCost(costs[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the first cost whose item is a ResourceDescription flagged as premium currency.
        /// Returns null for null or empty costs, or when no cost matches.
        /// </summary>
        public static ICommerceCost GetPremiumCurrencyCost(IList<ICommerceCost> costs)
        {
            if (costs != null)
            {
                for (int i = 0; i < costs.Count; i++)
                {
                    ResourceDescription resource = costs[i] .Item as ResourceDescription;
                    if (resource != null && resource.IsPremiumCurrency)
                    {
                        return costs[i];
                    }
                }
            }
            return null;
        }
    }
}
