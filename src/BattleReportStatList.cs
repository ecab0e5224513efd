/*
 * Builds a list of text lines under root. Clear removes every existing child, and Append clones
 * the label template once for each new string.
 */
using UnityEngine;

public class BattleReportStatList : MonoBehaviour
{
	public RectTransform root;
	public BattleReportLabel text;
	
	public void Clear()
	{
		root.ClearChildren();
	}
	
	public void Append(string val)
	{
		BattleReportLabel newLabel = Instantiate(text);
		newLabel.transform.SetParent(root, false);
		newLabel.Set(val);
	}
}
