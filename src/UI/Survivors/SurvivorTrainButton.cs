/*
 * Drives a train button. SetButton finds the first idle training grounds and wires the click
 * either to travel there or to a popup offering to go build one. HandleTrain refuses wounded, busy
 * or max-level survivors with floating texts, using council-specific text for council members.
 * SetButton must run before any click, since the handlers read the stored survivor and grounds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Survivors
{
	public class SurvivorTrainButton : MonoBehaviour
	{
		public Button TrainButton;
		
		SurvivorBase Survivor;
		TrainingGrounds AvailableTrainingGrounds;
	
		public void SetButton (SurvivorBase survivor)
		{
			Survivor = survivor;
			// Listeners are cleared so repeated setup replaces the single click handler instead of
			// stacking them.
			TrainButton.onClick.RemoveAllListeners ();
			
			if (survivor.LevelProgress.LastLevel) {
				TrainButton.gameObject.SetActive (false);
				return;
			}

			// The field is reset so grounds found by an earlier call are not reused when none is
			// free now.
			AvailableTrainingGrounds = null;
			System.Collections.Generic.IList<TrainingGrounds> allTG = Character.Instance.BuildingManager.GetBuildings<TrainingGrounds> ();
			for (int i = 0; i < allTG.Count; i++) {
				// Grounds qualify only with no running timer and an empty slot, and the first such
				// one in list order wins.
				if (!allTG [i].HasTimer () && !allTG [i].slot.IsOccupied) {
					AvailableTrainingGrounds = allTG [i];
					break;
				}
			}

			TrainButton.gameObject.SetActive (true);
			// The button stays visible either way; only the click behavior differs.
			if (AvailableTrainingGrounds == null) {
				TrainButton.onClick.AddListener (OnNoAvailableTrainingGrounds);
			} else {
				TrainButton.onClick.AddListener (HandleTrain);
			}
		}

		void OnNoAvailableTrainingGrounds ()
		{
			// Confirming moves the view to the first empty building plot.
			ConfirmationPopupPanel.Build ().TTitle ("SurvivorLevelUpPanelNoTrainingGroundsTitle").TMessage ("SurvivorLevelUpPanelNoTrainingGroundsMessage").ConfirmText (LanguageManager.Get ("SurvivorLevelUpPanelNoTrainingGroundsConfirm")).OnConfirm (OnConfirmGoToBuildTrainingGrounds).Show ();
		}

		void HandleTrain ()
		{
			// Check if survivor is busy.
			if (Survivor.Wounded) {
				ShowFloatyText ("SurvivorLevelUpPanelWoundedFloaty");
			} else if (Survivor.Busy) {
				ShowFloatyText ("SurvivorLevelUpPanelBusyFloaty");
			} else if (Survivor.AtMaxLevel) {
				// Council members at max level get their own message key.
				if (Survivor.Council) {
					ShowFloatyText ("CouncilLevelUpPanelMaxLevelFloaty");
				} else {
					ShowFloatyText ("SurvivorLevelUpPanelMaxLevelFloaty");
				}
			} else {
				BuildingManager.GoTo (AvailableTrainingGrounds);
			}
		}

		void ShowFloatyText (string key)
		{
			// The text starts 20 units below the button, grows to 2x and fades to transparent red
			// over a duration of 1.
			SingletonMonoBehaviour<FloatyText.FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText (new FloatyText.FloatyTextData (
				                        Text: LanguageManager.Get (key), 
				                        StartPosition: transform.position, 
				                        Duration: 1, 
				                        RelativeStartPosition: new Vector3 (0, -20, 0),
				                        Style: TextStylerTWD.StyleType.NormalBody,
				                        Effects: new FloatyText.IFloatyTextEffect[] {
					new FloatyText.FloatyTextScaleEffect (Vector3.one, new Vector3 (2, 2, 2)),
					new FloatyText.FloatyTextColorEffect (ResourceConfig.LOSE_RESOURCES_COLOR, new Color (1, 0, 0, 0))
				}
			));
		}

		void OnConfirmGoToBuildTrainingGrounds ()
		{
			BuildingManager bm = Character.Instance.BuildingManager;
			RV rv = bm.RV ();
			
			int? firstEmptyPlot = rv.Plattle.FirstAvailableEmptyPlot ();
			// With no empty plot, confirming the popup does nothing.
			if (firstEmptyPlot != null) {
				BuildingManager.GoTo (bm.GetBuilding (firstEmptyPlot.Value));
			}
		}
	}
}
