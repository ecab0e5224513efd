/*
 * A confirmation-layer panel that wraps a SurvivorLevelUpDisplay for either a level-up or a talent
 * pick. The static openers find the panel and call the Show methods. Those store the caller's
 * success and failure callbacks, open the panel, and start the display with the panel's own
 * handlers. The handlers close the panel first and then pass the server response to the stored
 * callback.
 */
using UI.Survivors;

public class LevelUpPanel : UIPanel {
    public SurvivorLevelUpDisplay LevelUpDisplay;

    /// <summary>
    /// Both callbacks are replaced on every Show call, so only the latest caller is notified.
    /// </summary>
    private NetMsg.CallbackDelegate LevelUpAction;

    private NetMsg.CallbackDelegate LevelUpFailedAction;

    public override UIConfig.LayerNames Layer {
        get { return UIConfig.LayerNames.Confirmations; }
    }

    public static void OpenLevelUp(SurvivorBase survivor, TrainingGrounds trainingGrounds, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed) {
        var panel = UIMgr.Instance.FindPanel<LevelUpPanel>();
        panel.ShowLevelUp(survivor, trainingGrounds, onLevelUpSuccess, onLevelUpFailed);
    }

    public static void OpenTalentSelect(SurvivorBase survivor, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed) {
        var panel = UIMgr.Instance.FindPanel<LevelUpPanel>();
        panel.ShowTalentSelect(survivor, onLevelUpSuccess, onLevelUpFailed);
    }

    /// <summary>
    /// The callbacks are stored before the display starts, so they are in place before it can
    /// report a result.
    /// </summary>
    public void ShowLevelUp(SurvivorBase survivor, TrainingGrounds trainingGrounds, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed) {
        LevelUpAction = onLevelUpSuccess;
        LevelUpFailedAction = onLevelUpFailed;
        Open();
        LevelUpDisplay.ShowLevelUp(survivor, trainingGrounds, OnLevelUp, OnLevelUpFailed);
    }

    public void ShowTalentSelect(SurvivorBase survivor, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed) {
        LevelUpAction = onLevelUpSuccess;
        LevelUpFailedAction = onLevelUpFailed;
        Open();
        LevelUpDisplay.ShowTalentSelector(survivor, OnLevelUp, OnLevelUpFailed);
    }

    /// <summary>
    /// The stored callback runs after Close has been called on this panel.
    /// </summary>
    private void OnLevelUp(NetMsg.Response response) {
        Close();
        if (LevelUpAction != null) {
            LevelUpAction(response);
        }
    }

    private void OnLevelUpFailed(NetMsg.Response response) {
        Close();
        if (LevelUpFailedAction != null) {
            LevelUpFailedAction(response);
        }
    }
}
