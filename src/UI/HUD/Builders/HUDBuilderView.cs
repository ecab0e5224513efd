/*
 * Rebuilds the builder strip from HUDBuilderModel. It returns pooled displays, spawns one display
 * per available builder, and sets up a buy button priced at the ammo cost of the default rent
 * interval. The buy button shows only when at least one builder is unavailable. Buying requests
 * time for the first unavailable builder and locks the UI until the server answers.
 */
namespace UI.HUD.Builders
{
    using System.Collections.Generic;
    using UnityEngine;
    using ServerData.Commerce;

    /// <summary>
    /// HUD Builder Displays a list of the Builders that are available.
    /// </summary>
    public class HUDBuilderView : MonoBehaviour
    {
        // inspector reference
        [Header("UX Scene References")]
        public Transform floatyTextUpdates;
        public Transform hudBuilderDisplaysRoot;
        public BuyButton builderBuyButton;

        [Header("Pooled Display Prefabs")]
        public GameObject hudBuilderDisplayPrefab;

        private HUDBuilderModel _hudBuilderModel;

        public void UpdateView(HUDBuilderModel theModel)
        {
            //set our model
            _hudBuilderModel = theModel;

            //recycle existing children
            if (hudBuilderDisplaysRoot.childCount > 0)
            {
                // Old displays go back to the pool first, so repeated UpdateView calls never pile
                // up rows.
                DisablePool.instance.RecycleAllChildren(hudBuilderDisplaysRoot);
            }

            //create our UI to fit the model.
            List<Builder> availableBuilders = _hudBuilderModel.GetAvailableBuilders();
            for (int i = 0; i < availableBuilders.Count; i++)
            {
                GameObject spawnedDisplay = DisablePool.instance.SpawnOnParent(hudBuilderDisplayPrefab, hudBuilderDisplaysRoot);
                // The pooled prefab must carry a HUDBuilderDisplay component.
                HUDBuilderDisplay display = spawnedDisplay.GetComponent<HUDBuilderDisplay>();
                display.Set(availableBuilders[i]);
            }

            // Without loaded game data or builder config the price is unknown, so the button stays
            // hidden.
            if (GameData.Instance != null && GameData.Instance.builderConfig != null)
            {
                ICommerceCost ammoCost = GameData.Instance.builderConfig.GetAmmoCostForDefaultRentTimeInterval();
                builderBuyButton.Set(new List<ICommerceCost> { ammoCost }, false, OnBuyBuilderButtonClicked);
                // For example, one start builder plus one rented builder whose time has run out
                // makes the button visible.
                builderBuyButton.gameObject.SetActive(_hudBuilderModel.GetUnavailableBuilders().Count > 0);
            }
            else
            {
                builderBuyButton.gameObject.SetActive(false);
            }
        }

        public void OnBuyBuilderButtonClicked()
        {
            List<Builder> unavailableBuilder = _hudBuilderModel.GetUnavailableBuilders();

            // Guards against a click when every builder is already available.
            if (unavailableBuilder.Count == 0)
            {
                return;
            }

            Builder buildertoBuy = unavailableBuilder[0];

            // The lock is released by the success response or by the standard error handler.
            UIMgr.Instance.IsUILocked = true;
            BuildingMessages.BuyTimeForHiredBuilder(buildertoBuy.id, OnBuyBuilderTimeSuccessResponse, ErrorPanel.DoStandardErrorUnlockUI);
        }

        public void OnBuyBuilderTimeSuccessResponse(NetMsg.Response response)
        {
            UIMgr.Instance.IsUILocked = false;
        }
    }
}
