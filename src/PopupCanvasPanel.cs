using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup-layer canvas panel whose close button closes it.
/// </summary>
public class PopupCanvasPanel : UIPanel
{
    public override UIConfig.LayerNames Layer 
    {
        get { return UIConfig.LayerNames.Popup; }
    }
    
    public Button backBtn;
    public Button closeBtn;
    
    /// <summary>
    /// Listener is added in Start, after the canvas exists.
    /// </summary>
    public void Start ()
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
