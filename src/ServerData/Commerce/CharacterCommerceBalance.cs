/*
 * Presents a character's current holding of one commerce item as an ICommerceCost. Name, icon,
 * symbol and conversion rate pass straight through to the item. Amount asks the Character for its
 * quantity on each read, and ToString shortens that number for display.
 */
using System;

namespace ServerData.Commerce
{
    public class CharacterCommerceBalance : ICommerceCost
    {
        private ICommerceItem _Item;
        private Character Character;
        public CharacterCommerceBalance(Character character, ICommerceItem item)
        {
            _Item = item;
            Character = character;
        }

        # region ICommerceCost implementation
        public event Action AmountChanged;

        public ICommerceItem Item { get { return _Item; } }

        public string Symbol { get { return _Item.Symbol; } }

        public string Name { get { return _Item.Name; } }

        public string Description { get { return _Item.Description; } }

        public ImageRef Icon { get { return _Item.Icon; } }

        public int Amount
        {
            // Computed from the Character, so the empty setter discards any assigned value.
            get { return Character.GetItemQuantity (Item); }
            set {}
        }

        public int AmountPerPremiumCurrency { get { return _Item.AmountPerPremiumCurrency; } }

        public ICommerceCost Clone ()
        {
            return new CharacterCommerceBalance (Character, Item);
        }

        public override string ToString ()
        {
            return AmountToString(Amount);
        }

        private string AmountToString(int value)
        {
            // Values over one million get an m suffix and values over one thousand a k suffix, cut
            // to one decimal. So 1234567 gives 1.2m and 1999 gives 1.9k, while exactly 1000 prints
            // as 1000.
            if (value > 1000000)
            {
                return DecimalPlaceNoRounding (value / (double)1000000, 1, "m");
            }
            else if (value > 1000)
            {
                return DecimalPlaceNoRounding (value / (double)1000, 1, "k");
            }
            return value.ToString();
        }

        private string DecimalPlaceNoRounding(double d, int decimalPlaces = 2, string suffix = "")
        {
            // Scales up, truncates toward zero and scales back, so extra digits are dropped rather
            // than rounded. For example, 1.999 becomes 19.99, then 19, then 1.9.
            d *= Math.Pow(10, decimalPlaces);
            d = Math.Truncate(d);
            d /= Math.Pow(10, decimalPlaces);
            return string.Format ("{0:N" + Math.Abs (decimalPlaces) + "}" + suffix, d);
        }
        # endregion ICommerceCost implementation
    }
}
