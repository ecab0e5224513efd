using ServerData.Map.Characters;
using UI.FlagEditor;
using UnityEngine.UI;

/// <summary>
/// Popup that edits the player's flag and submits it to the server.
/// </summary>
public class FlagEditorPanel : UIPanel
{
    public Button submitButton;

    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

    /// <summary>
    /// Set by FlagEditorLoader in its Start, so View must not be called before then.
    /// </summary>
    public IFlagEditorController Controller { get; set; }

    /// <summary>
    /// The editor works on a copy of flagData; the player's flag changes only when the server
    /// accepts the submit.
    /// </summary>
    public static void View(FlagData flagData)
    {
        FlagEditorPanel panel = UIMgr.Instance.FindPanel<FlagEditorPanel>();
        panel.Controller.InitializeSelections(flagData);
        panel.Open();
    }

    public override void Awake()
    {
        base.Awake();
        EscapeButton.onClick.AddListener(Close);
        submitButton.onClick.AddListener(OnSubmitClick);
    }

    protected override void OnDestroy()
    {
        EscapeButton.onClick.RemoveListener(Close);
        submitButton.onClick.RemoveListener(OnSubmitClick);
        base.OnDestroy();
    }

    /// <summary>
    /// Every opening starts on the flag pattern.
    /// </summary>
    protected override void OnEnter()
    {
        base.OnEnter();
        Controller.SetMode(Mode.FlagPattern);
    }

    protected override void OnExit()
    {
        base.OnExit();
        Controller.HideView();
    }

    private void OnSubmitClick()
    {
        Controller.SubmitSelections();
        Close();
    }
}
