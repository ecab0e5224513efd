/*
 * The hospital's single slot drives both its UI and its tap action. An occupant pending heal makes
 * it ReadyToProduce and opens the critically wounded panel. While constructing, both instant and
 * free actions defer to the base FreeAction. Otherwise they complete the slot's timer through the
 * server and show a healed message on success.
 */
using AlvaTra;
using AlvaTra.UI.Scripts.HUD;
using ServerData.Buildings;
using UnityEngine;
using UnityEngine.Events;
using Core.Utility.GameEvents;


/* Hospitals have slots that are optionally filled with a survivor that is healing. */
public class Hospital : WellnessCenter {
	public override void OpenUI() {
		if(slot.IsOccupied && slot.GetOccupant().IsPendingHeal) {
			WellnessDetailsPanel.ViewCriticallyWounded(this, slot.GetOccupant());
		} else {
			WellnessDetailsPanel.View(this);
		}
	}

	public override bool HasBuildingAction() {
		return !IsConstructing() &&
			(!slot.IsOccupied || slot.GetOccupant().IsPendingHeal);
	}

	public override BuildingState GetBuildingState() {
		if(slot.IsOccupied && slot.GetOccupant().IsPendingHeal) {
			return BuildingState.ReadyToProduce;
		}
		return base.GetBuildingState();
	}

	/// <summary>
	/// Uses ForceComplete, which sends the request even when the timer is not yet completable.
	/// </summary>
	public override void InstantAction() {
		if(IsConstructing()) {
			base.FreeAction();
			return;
		}

		var t = GetTimer();
		if(t != null) {
			t.ForceComplete(OnTimerCompleteResponse, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}

	public override void FreeAction() {
		if(IsConstructing()) {
			base.FreeAction();
			return;
		}
		var t = GetTimer();
		if(t != null) {
			// The lock is released by OnTimerCompleteResponse on success, or by Complete itself
			// when it refuses to send.
			UIMgr.Instance.IsUILocked = true;
			t.Complete(OnTimerCompleteResponse, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}

	override protected void OnTimerCompleteResponse(NetMsg.Response r) {
		UIMgr.Instance.IsUILocked = false;
		GameEventManager.Raise(new HudFloatyMessage{floatyMessage = LanguageManager.Get("SurvivorHealedSuccessfully")});
	}
}
