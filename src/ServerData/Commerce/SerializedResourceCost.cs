/*
 * ICommerceCost read from data as a resource id and an amount. The ResourceDescription is looked
 * up from the shared GameData on first use and cached. Icon, symbol, name, description and
 * conversion rate are all served from that resource. Clone and ToString reuse CommerceCost.
 */
using System;


namespace ServerData.Commerce
{
    public class SerializedResourceCost : JsonSerializable.ISerializable, ICommerceCost
    {
        public int _amount;
        public int _resourceId;
        private ResourceDescription _resource;

        public SerializedResourceCost()
        {
        }

        /// <summary>
        /// Subscriptions are ignored, so amount changes are never reported to anyone.
        /// </summary>
        public event Action AmountChanged
        {
            add { }
            remove { }
        }

        public ResourceDescription Resource
        {
            get
            {
                // Resolved lazily. If the id is not found, the field stays null and the lookup is
                // tried again on the next read.
                if (_resource == null)
                {
                    global::GameData.Instance.GetResource(_resourceId, ref _resource);
                }
                return _resource;
            }
        }

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            if (s.Serialize ("resource", ref _resourceId))
            {
                // When Serialize reports true for the resource id, the cached description is
                // cleared so the next access resolves that id.
                _resource = null;
            }
            s.Serialize ("amount", ref _amount);
        }

        public int Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public ICommerceItem Item { get { return Resource; } }

        public ImageRef Icon { get { return Resource.Icon; } }

        public string Symbol { get { return Resource.Symbol; } }

        public string Name { get { return Resource.Name; } }

        public string Description { get { return Resource.Description; } }

        public int AmountPerPremiumCurrency { get { return Resource.AmountPerPremiumCurrency; } }

        public ICommerceCost Clone()
        {
            // The clone is a plain CommerceCost holding the resolved item and current amount, not
            // another SerializedResourceCost.
            return new CommerceCost(Item, Amount);
        }

        public override string ToString()
        {
            return CommerceCost.ToString(this);
        }
    }
}
