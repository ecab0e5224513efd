/*
 * Helpers for turning commerce costs into premium currency. Each cost's amount is divided by its
 * item's AmountPerPremiumCurrency and rounded up. CalculateTotalPremiumConversionCost sums these
 * over a list. The two checks inspect only items without a positive rate.
 */
using System;
using System.Collections.Generic;


namespace ServerData.Commerce
{
    public static class CommerceConversionUtility
    {
        public static int CalculateTotalPremiumConversionCost(IList<ICommerceCost> items)
        {
            int total = 0;
            for (int i = 0; i < items.Count; i++)
            {
                var conversionAmount = ToPremiumCurrency (items[i]);
                // A result of -1 ends the loop at once and is returned instead of a partial total.
                if (conversionAmount == -1)
                    return -1;

                total += conversionAmount;
            }
            return total;
        }

        public static bool CanConvertToPremiumResource(IList<ICommerceCost> items)
        {
            // Each resource must have premium currency in their denominations.
            for (int i = 0; i < items.Count; i++)
            {
                // An item without a positive rate is allowed only if it is a ResourceDescription
                // that is not Tangible. Anything else makes the whole list unconvertible.
                if (items[i].AmountPerPremiumCurrency <= 0)
                {
                    var resource = items[i].Item as ResourceDescription;
                                if (resource == null || resource.Tangible)
                        return false;
                }
            }
            return true;
        }

        public static bool HasPremiumResource(IList<ICommerceCost> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].AmountPerPremiumCurrency <= 0)
                {
                                var resource = items[i].Item as ResourceDescription;
                                // The first rateless item that is a premium currency resource
                                // makes the answer true.
                                if (resource != null && resource.IsPremiumCurrency)
                        return true;
                }
            }
            return false;
        }

        public static int ToPremiumCurrency(ICommerceCost cost)
        {
            // Rounds up: an amount of 250 at 100 per premium unit is 2.5, so 3.
            return (int)Math.Ceiling (cost.Amount / (float)cost.AmountPerPremiumCurrency);
        }

        public static int ToAmountRoundedUpToNearestPremiumCurrency(ICommerceCost cost)
        {
            // Continuing the example, 3 units times 100 gives 300.
            return ToPremiumCurrency (cost) * cost.AmountPerPremiumCurrency;
        }
    }
}
