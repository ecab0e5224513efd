/*
 * Shows or hides the name, level, upgrade-ready marker, notification and countdown for the
 * building given to Set. UpdateDisplay performs the refresh. It runs on selection changes and
 * again when a running timer completes, which re-evaluates the whole display. Without a building,
 * the level, upgrade and timer objects are hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using ServerData.Buildings;

// This is the display of a building on the base scene. This is the in-game text that shows
//  the building name and level, and the notification and timer graphics when needed.

public class BuildingUIDisplay : MonoBehaviour
{
	#region Scene UI Hookup

	[Header("Scene UI Hookup")]
	public TextMeshPro				nameTxt;
		
	/// <summary>
	/// The Required attributes flag unassigned references as errors. Hide and the update methods
	/// use these fields without null checks.
	/// </summary>
	[Validation.Required(MessageType.Error, "BuildingUIDisplay must have a levelTxt assigned", true, false)]
	public TextMeshPro				levelTxt;

	[Validation.Required(MessageType.Error, "BuildingUIDisplay must have a upgradeReadyObj assigned", true, false)]
	public GameObject				upgradeReadyObj;
		
	[Validation.Required(MessageType.Error, "BuildingUIDisplay must have a timerObj assigned", true, false)]
	public GameObject				timerObj;
		
	[Validation.Required(MessageType.Error, "BuildingUIDisplay must have a timerDisplay assigned", true, false)]
	public TimerDisplay				timerDisplay;
		
	[Validation.Required(MessageType.Error, "BuildingUIDisplay must have a notificationObj assigned", true, false)]
	public NotificationIcon3D		notificationObj;

	/// <summary>
	/// This is runtime state written by the selection callbacks, so it is kept out of the
	/// Inspector.
	/// </summary>
	[HideInInspector]
	public bool						isSelected;

	IBuilding						_building;

	#endregion

	/// <summary>
	/// Starts hidden until a building is assigned and UpdateDisplay runs.
	/// </summary>
	private void Awake() 
	{
		Hide();
	}

	/// <summary>
	/// Only stores the building. Nothing on screen changes until UpdateDisplay is called.
	/// </summary>
	public void Set(IBuilding theBuilding) 
	{
		_building = theBuilding;
	}

	public void OnBuildingSelected(IBuilding theBuilding) 
	{
		// Ignores selection of other buildings, so only the matching display marks itself
		// selected.
		if (_building != null && _building == theBuilding) 
		{
			isSelected = true;
			UpdateDisplay();
		}
	}

	/// <summary>
	/// Clears the selection and refreshes no matter which building was deselected.
	/// </summary>
	public void OnBuildingDeselected() 
	{
		isSelected = false;
		UpdateDisplay();
	}

	public void UpdateDisplay() 
	{
		if (_building != null) 
		{
			UpdateText();
			UpdateNotifications();
			UpdateTimer();
		}
		else 
		{
			Hide();
		}
	}

	private void Hide() 
	{
		levelTxt.gameObject.SetActive(false);
		upgradeReadyObj.gameObject.SetActive(false);
		timerObj.gameObject.SetActive(false);
	}

	private void UpdateText() 
	{
		// nameTxt has no Required attribute, so it is checked before use.
		if(!object.ReferenceEquals(nameTxt, null)) 
        {
        	nameTxt.gameObject.SetActive(true);
        	nameTxt.text = _building.Desc().name;
 		}

		levelTxt.gameObject.SetActive(true);
		levelTxt.text = string.Format("Lvl {0}", _building.Level());
	}

	private void UpdateNotifications() 
	{
		upgradeReadyObj.gameObject.SetActive(_building.IsReadyToUpgrade());
		notificationObj.Show(_building);
	}

	private void UpdateTimer() 
	{
		bool hasTimer = _building.HasTimer();
		if (hasTimer) 
		{
			AlvaTra.Timer timer = _building.GetTimer();
			bool isComplete = timer.IsComplete;

			// hasTimer is always true at this point, so the timer object shows exactly while the
			// timer is incomplete.
			timerObj.gameObject.SetActive(hasTimer && !isComplete);

			// A finished timer is not passed to timerDisplay, so no completion callback is
			// registered for it.
			if (isComplete) 
			{
				return;
			}

			// OnTimerComplete refreshes the whole display when the countdown ends. The per-second
			// callback does nothing, and the last slot gets null.
			timerDisplay.Set(timer, OnTimerComplete, OnTimerSecondUpdate, null);
		}
		else 
		{
			timerObj.gameObject.SetActive(false);
		}
	}

	private void OnTimerComplete() 
	{
		UpdateDisplay();
	}

	private void OnTimerSecondUpdate() 
	{

	}
}
