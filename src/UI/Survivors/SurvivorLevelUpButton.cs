/*
 * Drives a level-up button. SetButton stores the survivor, the training grounds and the result
 * callbacks, prices the level-up and wires the click. HandleLevelUp gates the purchase, and
 * LevelUp hands off to the level-up panel. SetButton must run before any click, because the
 * handlers read the fields it stores. Refusals appear as short floating texts instead of starting
 * a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI.FloatyText;
using ServerData.Commerce;
using UI.Commerce;
using ServerData;

namespace UI.Survivors
{
	public class SurvivorLevelUpButton : MonoBehaviour
	{
		public CostsDisplay LevelUpBuyCosts;
		public Button LevelUpButton;

		SurvivorBase Survivor;
		TrainingGrounds TrainingGrounds;
		IList<ICommerceCost> TrainingCosts;
		NetMsg.CallbackDelegate OnLevelUp;
		NetMsg.CallbackDelegate OnLevelUpFailure;

		public void SetButton (SurvivorBase survivor, TrainingGrounds currentTrainingGrounds, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailure)
		{
			Survivor = survivor;
			OnLevelUp = onLevelUpSuccess;
			OnLevelUpFailure = onLevelUpFailure;
			TrainingGrounds = currentTrainingGrounds;
			// Clearing listeners first keeps repeated SetButton calls from stacking HandleLevelUp
			// listeners.
			LevelUpButton.onClick.RemoveAllListeners ();

			// At the last level there is nothing to buy, so both the button and the costs are
			// hidden and no listener is added.
			if (survivor.LevelProgress.LastLevel) {
				LevelUpButton.gameObject.SetActive (false);
				LevelUpBuyCosts.gameObject.SetActive (false);
				return;
			}

			IList<ICommerceCost> costs = TrainingGrounds.ResourceCosts (survivor);
			TrainingCosts = null;
			// With full XP the plain resource costs are charged. Otherwise they are passed to
			// ImmediateProductionCost, and its result is charged instead.
			if (survivor.LevelProgress.IsXpFull) {
				TrainingCosts = costs;
			} else {
				TrainingCosts = TrainingGrounds.ImmediateProductionCost (survivor, costs);
			}

			LevelUpButton.gameObject.SetActive (true);
			LevelUpBuyCosts.gameObject.SetActive (true);
			LevelUpButton.onClick.AddListener (HandleLevelUp);
			LevelUpBuyCosts.Set (TrainingCosts, true);
		}

		void HandleLevelUp ()
		{
			// Check if survivor is busy.
			if (Survivor.Wounded) {
				ShowFloatyText ("SurvivorLevelUpPanelWoundedFloaty");
			} else if (Survivor.Busy) {
				ShowFloatyText ("SurvivorLevelUpPanelBusyFloaty");
			} else if (Survivor.AtMaxLevel) {
				ShowFloatyText ("SurvivorLevelUpPanelMaxLevelFloaty");
			} else {
				// LevelUp is handed over as the purchase callback. It opens the level-up panel
				// with the callbacks stored by SetButton.
				CommercePurchaseUtility.StartPurchase (Character.Instance, TrainingCosts, LevelUp, string.Empty);
			}
		}

		void LevelUp ()
		{
			LevelUpPanel.OpenLevelUp (Survivor, TrainingGrounds, OnLevelUp, OnLevelUpFailure);
		}
		
		void ShowFloatyText (string key)
		{
			// The text starts at the button's position, shifted 20 units down. It scales from 1x
			// to 2x and fades from the lose-resources color to transparent red over a duration of
			// 1.
			SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText (new FloatyTextData (
				Text: LanguageManager.Get (key), 
				StartPosition: transform.position, 
				Duration: 1, 
				RelativeStartPosition: new Vector3 (0, -20, 0),
				Style: TextStylerTWD.StyleType.NormalBody,
				Effects: new IFloatyTextEffect[] {
					new FloatyTextScaleEffect (Vector3.one, new Vector3 (2, 2, 2)),
					new FloatyTextColorEffect (ResourceConfig.LOSE_RESOURCES_COLOR, new Color (1, 0, 0, 0))
				}
			));
		}

		void OnConfirmGoToBuildTrainingGrounds ()
		{
			BuildingManager bm = Character.Instance.BuildingManager;
			RV rv = bm.RV ();
			
			int? firstEmptyPlot = rv.Plattle.FirstAvailableEmptyPlot ();
			if (firstEmptyPlot != null) {
				BuildingManager.GoTo (bm.GetBuilding (firstEmptyPlot.Value));
			}
		}
	}
}
