/*
 * Displays the featured offer: the offer panel with purchase callbacks routed back here, a
 * countdown from the listing's remaining seconds, the first granted item as the headline icon and
 * quantity, and the rest in a virtual list. After a successful purchase it refreshes active
 * offers, closes the panel and opens the feedback panel for the same listing and offer.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TalreRia;

using VirtualList;

using Offers;
using TalreRia.CommerceWare;

namespace UI.FeaturedOffer
{
    public class FeaturedOfferView : MonoBehaviour, IPurchaseListener
    {
        public OfferDisplay OfferView;

        public WebSprite featuredIcon;

        public TMP_Text featuredQuantity;

        public AbstractVirtualList obtainList;

        public TimerDisplay timerDisplay;

        public FeaturedOfferController Controller { get; set; }

        public void Show()
        {

            OfferView.SetOffer(Controller.Listing, Controller.Offer, this);
            // When the countdown ends, SetExpired replaces the timer text with the localized
            // expiry message.
            timerDisplay.Set(Controller.Listing.timeSecondsRemain, SetExpired);

            // Copied into a new list, so removing the headline item leaves the offer's own obtain
            // collection unchanged.
            List<Obtain> obtains = new List<Obtain>(Controller.Offer.obtain);
            Obtain obtain = obtains[0];
            if (obtain.reward != null)
            {
                featuredIcon.ImageRef = obtain.reward.icon;
                // Uses grouped thousands, so 12500 shows as "12,500".
                featuredQuantity.text = obtain.reward.Quantity.ToString("#,##0");
            }
            else
            {
                featuredIcon.ImageRef = null;
                featuredQuantity.text = obtain.count.ToString("#,##0");
            }

            // The headline item is removed so the list shows only the remaining items.
            obtains.RemoveAt(0);
            SetObtain(obtains);

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void SetExpired()
        {
            timerDisplay.valueTxt.text = LanguageManager.Get("OfferExpired");
        }

        private void SetObtain(IList<Obtain> obtain)
        {
            // The list is centred on its first entry.
            obtainList.SetSourceAndCenterOn(new SimpleSource<Obtain, OfferObtainItemPrefab>(obtain), 0);
        }

        #region IPurchaseListener

        public void OnSuccess()
        {
            RefreshOffers();
            Controller.ClosePanel();
            OffersFeedbackPanel.View(Controller.Listing, Controller.Offer);
        }

        public void OnError(ErrorCode errorCode)
        {
            
        }

        public void OnCancelled()
        {

        }

        public void OnDelayed()
        {

        }

        #endregion

        private void RefreshOffers()
        {
            // The UI stays locked until the active-offers request returns; failures go to the
            // standard error handler that unlocks it.
            UIMgr.Instance.IsUILocked = true;
            CommerceMessages.ActiveOffers(
                delegate(NetMsg.Response _)
                {
                    UIMgr.Instance.IsUILocked = false;
                },
                ErrorPanel.DoStandardErrorUnlockUI
                );
        }
    }
}
