/*
 * A confirmation-layer panel with a description text. ShowPanel finds and opens the panel, and its
 * escape button closes it.
 */
using TMPro;
using UnityEngine;

public class ClassCounterPanel : UIPanel 
{
	public TextMeshProUGUI		descriptionTxt;

	void Start() 
    {
		EscapeButton.onClick.AddListener(OnCloseThisPanel);
	}

	public static void ShowPanel() 
    {
		ClassCounterPanel panel = UIMgr.Instance.FindPanel<ClassCounterPanel>();
		panel.Open();
	}

	public override UIConfig.LayerNames Layer 
    {
		get { return UIConfig.LayerNames.Confirmations; }
	}

	public void OnCloseThisPanel () 
    {
		Close();
	}
}
