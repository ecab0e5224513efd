/*
 * Wraps one text label so a string can be shown through Set.
 */
using UnityEngine;
using TMPro;

public class BattleReportLabel : MonoBehaviour
{
	public TextMeshProUGUI text;
	
	public void Set(string val)
	{
		text.text = val;
	}
}
