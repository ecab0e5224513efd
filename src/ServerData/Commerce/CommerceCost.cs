/*
 * Fixed-amount ICommerceCost for one commerce item that raises AmountChanged when the amount
 * actually changes. Item metadata passes through to the item. The static ToString and
 * AmountToString helpers are shared with SerializedResourceCost. They show time resources as a
 * time from now and other amounts in plain, k or m form.
 */
using System;


namespace ServerData.Commerce
{
	public class CommerceCost : ICommerceCost
	{
		private ICommerceItem item;
		private int _amount;

		public CommerceCost(ICommerceItem commerceItem, int cost)
		{
			item = commerceItem;
			// Goes through the setter, but no handler can be attached yet, so no event fires here.
			Amount = cost;
		}

        public event Action AmountChanged;

		public int Amount
		{
			get { return _amount; }
			set
			{
                // Assigning the same value does nothing and raises no event.
                if (_amount != value)
                {
                    _amount = value;
                    if (AmountChanged != null)
                        AmountChanged();
                }
			}
		}

        public ICommerceItem Item { get { return item; } }

        public ImageRef Icon { get { return Item.Icon; } }

        public string Symbol { get { return Item.Symbol; } }

        public string Name { get { return Item.Name; } }

        public string Description { get { return Item.Description; } }

        public int AmountPerPremiumCurrency { get { return Item.AmountPerPremiumCurrency; } }

		public ICommerceCost Clone()
		{
			return new CommerceCost(Item, Amount);
		}

		public override string ToString()
		{
			return ToString(this);
		}

        internal static string ToString(ICommerceCost cost)
        {
            var resource = cost.Item as ResourceDescription;
			// Time resources show their amount as seconds from now; every other item uses
			// AmountToString.
			if (resource != null && resource.type == ResourceDescription.Type.Time)
			{
				return Timestamp.FormatSecondsFromNow (cost.Amount);
			}
			return AmountToString(cost.Amount);
        }

        public static string AmountToString(int value)
        {
            if (value >= 1000000)
            {
                // From one million up, integer division by 1000 drops the last three digits:
                // 1234567 becomes 1234 and prints 1.234m.
                return DecimalPlaceNoRounding (value / 1000, 3, "m");
            }
            else if (value >= 10000)
            {
                // From 10000 up: 12500 prints 12.5k and 25000 prints 25k. Below 10000 the plain
                // number is shown.
                return DecimalPlaceNoRounding (value, 3, "k");
            }
            else
            {
                return value.ToString();
            }
        }

        // Performs the amount as a decimal place without rounding
        private static string DecimalPlaceNoRounding(int d, int decimalPlaces = 2, string suffix = "")
        {
            // Each trailing zero removed also drops one decimal place, so no trailing zeros are
            // printed. For example, 12500 with 3 places becomes 125 with 1, which shows as 12.5.
            while (decimalPlaces > 0 && d % 10 == 0)
            {
                d /= 10;
                --decimalPlaces;
            }
            double val = d * Math.Pow(10, -decimalPlaces);
            return string.Format ("{0:N" + decimalPlaces + "}" + suffix, val);
        }
	}
}
