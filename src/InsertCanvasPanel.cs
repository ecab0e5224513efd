using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel-layer canvas panel whose close button closes it.
/// </summary>
public class InsertCanvasPanel : UIPanel
{
    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Panel; }
    }
    
    public Button backBtn;
    public Button closeBtn;

    /// <summary>
    /// Listener is added in Start, after the canvas exists, so the button reference is ready.
    /// </summary>
    public void Start()
    //  You have to init after the Canvas has been created and the onClick is needed to ref the script
    {
        closeBtn.onClick.AddListener(Close);
    }

    protected override void OnEnter() {
        base.OnEnter();
    }

    protected override void OnExit() {
        base.OnExit();
    }
}
