/*
 * Groups the Inspector references for a building entry: its icon, name and level texts, its build
 * and action buttons, and the notification icons for each button.
 */
using System;
using DG.Tweening;
using Random = UnityEngine.Random;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UI.FloatyText;

public class BuildingDisplay : MonoBehaviour
{
    public Image					icon;
    public TextMeshProUGUI			nameTxt;
    public TextMeshProUGUI			levelTxt;

	public UIButton					buildBtn;
	public UIButton					actionBtn;

    public NotificationIcon			buildNotification;
    public NotificationIcon			actionNotification;

	BuildingDesc					_buildingDesc;
	string							_buildingSymbol;

	int								_index;
}
