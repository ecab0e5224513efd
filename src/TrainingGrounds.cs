/*
 * Subclasses WellnessCenter so that a finished production levels up the occupant through a
 * level-up panel. Producing for the survivor already in the slot completes or force-completes the
 * running timer; any other subject starts a new production request, optionally with a talent id.
 * Produce locks the UI before sending. The level-up paths unlock it before opening the panel, and
 * OnTimerCompleteResponse unlocks it on success.
 */
using AlvaTra;
using Debug=UnityEngine.Debug;

using Core.Utility.GameEvents;
using AlvaTra.UI.Scripts.HUD;

public class TrainingGrounds : WellnessCenter
{
    /// <summary>
    /// Routes the same way as Produce but sends talentId along: a server completion call when the
    /// subject is already training, or the production builder with a "talent_id" parameter
    /// otherwise. Unlike Produce, it does not lock the UI.
    /// </summary>
    public void ProduceWithTalent(SurvivorBase subject, bool immediate, int talentId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        Timer timer = GetProductionTimer();
        // Matches the occupant against subject.id; without a timer, it falls through to a new
        // production request.
        if (slot.IsOccupied && slot.GetOccupant().id == subject.id && timer != null)
        {
            // A completable timer is completed normally; one still running is force-completed.
            if (timer.IsCompletable)
            {
                TimerMessages.CompleteWithTalent(timer.id, talentId, success, error);
            }
            else
            {
                TimerMessages.ForceCompleteWithTalent(timer.id, talentId, success, error);
            }
        }
        else
        {
            NetMsg.Builder encompl = WellnessMessages.GetProductionBuilder(id, subject, immediate, success, error);
            encompl.Param("talent_id", talentId);
            encompl.Send();
        }
    }

    public override void Produce(ISurvivorBase subject, bool immediate, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // Locked before any request is sent; the caller's success and error callbacks are passed
        // through unchanged.
        UIMgr.Instance.IsUILocked = true;

        Timer timer = GetProductionTimer ();
        if (slot.IsOccupied && slot.GetOccupant ().id == subject.Id () && timer != null) {
            if (timer.IsCompletable) {
                timer.Complete (success, error);
            } else {
                timer.ForceComplete (success, error);
            }
        } else {
            WellnessMessages.Produce (id, subject, immediate, success, error);
        }
    }

    protected override void TryCompleteWellness()
    {
        Timer timer = GetProductionTimer();
        // A finished timer with an occupant opens the level-up panel; otherwise the details UI
        // opens.
        if (timer != null && timer.IsCompletable && slot.IsOccupied)
        {
            LevelUpPanel.OpenLevelUp(slot.GetOccupant(), this, OnLevelUp, ErrorPanel.DoStandardError);

        }
        else
        {
            OpenUI();
        }
    }

    public void OnLevelUp(NetMsg.Response response)
    {
    }

    public override void InstantAction()
    {
        // While constructing, the base instant action applies; otherwise the UI is unlocked and
        // the level-up panel opens for the occupant.
        if (IsConstructing())
        {
            base.InstantAction();
        }
        else
        {
            UIMgr.Instance.IsUILocked = false;
            LevelUpPanel.OpenLevelUp(slot.GetOccupant(), this, OnTimerCompleteResponse, ErrorPanel.DoStandardErrorUnlockUI);
        }
    }

    /// <summary>
    /// Unlocks the UI and shows a floating HUD message for a successful level-up.
    /// </summary>
    protected override void OnTimerCompleteResponse(NetMsg.Response r)
    {
        UIMgr.Instance.IsUILocked = false;
        GameEventManager.Raise<HudFloatyMessage>(new HudFloatyMessage
        {
            floatyMessage = LanguageManager.Get("SurvivorLeveledUpSuccessfully"),
        });
    }

    public override void FreeAction()
    {
        BuildingState state = GetBuildingState();

        // Only the Produced and Producing states take the level-up path; every other state uses
        // the base free action.
        if (state == BuildingState.Produced || state == BuildingState.Producing)
        {
            UIMgr.Instance.IsUILocked = false;
            Timer timer = GetProductionTimer();
            if (timer != null && timer.IsCompletable && slot.IsOccupied)
            {
                LevelUpPanel.OpenLevelUp(slot.GetOccupant(), this, OnTimerCompleteResponse, ErrorPanel.DoStandardErrorUnlockUI);
            }
            else
            {
                OpenUI();
            }
        }
        else
        {
            base.FreeAction();
        }

    }
}
