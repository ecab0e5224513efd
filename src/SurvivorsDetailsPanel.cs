/*
 * Shows one survivor's details in a popup-layer panel. The panel is entered through the static
 * ShowDetails, which stores the survivor, the mode and an optional list to page through, then
 * opens the panel. On entry the panel picks the art intro and the delete button's visibility from
 * the survivor's concrete type, then fills DetailsDisplay. Swipes page through the stored list,
 * while back or delete leaves for the recruit panel or a roster. OnExit drops the list and resets
 * the display and the art.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI.Survivors;

public class SurvivorsDetailsPanel : UIPanel
{
	[Header ("Survivor Details Group elements")]
	public Button DeleteSurvivorBtn;
	public SurvivorDetailsDisplay DetailsDisplay;

	SurvivorBase _selectedSurvivor;
	bool _recruitMode;
	IList <SurvivorBase> _sourceList;
	int _sourceListIndex;

	[Header ("Art Pointers")]
	public SurvivorDetailsArtManager artManager;

	public override UIConfig.LayerNames Layer {
		get { return UIConfig.LayerNames.Popup; }
	}

	public override void Awake ()
	{
		base.Awake ();
		EscapeButton.onClick.AddListener (OnBackFromDetails);
		DeleteSurvivorBtn.onClick.AddListener (OnDeleteSurvivorBtnClicked);
	}
	
	/// <summary>
	/// Without a sourceList, swiping does nothing. With a list and the default index of -1, a left
	/// swipe moves to element 0.
	/// </summary>
	public static void ShowDetails (SurvivorBase selectedSurvivor, bool isRecruitMode, IList <SurvivorBase> sourceList = null, int sourceListIndex = -1)
	{
		SurvivorsDetailsPanel instance = UIMgr.Instance.FindPanel<SurvivorsDetailsPanel> ();
		instance._selectedSurvivor = selectedSurvivor;
		instance._recruitMode = isRecruitMode;
		instance._sourceList = sourceList;
		instance._sourceListIndex = sourceListIndex;

		instance.Open ();
	}

	protected override void OnEnter ()
	{
		base.OnEnter ();

		Survivor survivor = _selectedSurvivor as Survivor;
		// Only a Survivor instance can be deleted, so the button is hidden for any other
		// SurvivorBase, and that case gets the intro flag set to true.
		DeleteSurvivorBtn.gameObject.SetActive (!(survivor == null));
		if (survivor != null) {
			artManager.IntroEffect (false, 1f);
		} else {
			artManager.IntroEffect (true, 1f);
		}
		Populate ();
	}

	protected override void OnExit ()
	{
		_sourceList = null;
		DetailsDisplay.Cleanup ();
		artManager.Reset ();
		base.OnExit ();
	}

	void Populate ()
	{
		DetailsDisplay.SetSurvivor (_selectedSurvivor);
	}

	void DecrementSurvivor ()
	{
		// A left swipe steps forward through the list. With 3 items at index 1 it moves to 2; at
		// index 2 the bound check stops it.
		if (_sourceList != null && _sourceListIndex + 1 < _sourceList.Count) {

			_sourceListIndex++;
			_selectedSurvivor = _sourceList [_sourceListIndex];
			Populate ();
		}
	}

	void IncrementSurvivor ()
	{
		// A right swipe steps back toward index 0 and stops there.
		if (_sourceList != null && _sourceListIndex - 1 >= 0) {
			_sourceListIndex--;
			_selectedSurvivor = _sourceList [_sourceListIndex];
			Populate ();
		}
	}

	public void SwipeSurvivor (InputFinger finger)
	{
		TouchManager.SwipeDirection swipeDirection = TouchManager.GetSwipeDirection (finger);
		if (swipeDirection == TouchManager.SwipeDirection.left) {
			DecrementSurvivor ();
		} else if (swipeDirection == TouchManager.SwipeDirection.right) {
			IncrementSurvivor ();
		}
	}

	void OnBackFromDetails ()
	{
		// Recruit mode wins first, then council members return to their roster, and everything
		// else goes to the survivors roster.
		bool isCouncil = _selectedSurvivor is Council;
		if (_recruitMode) {
			UIMgr.Instance.TogglePanel (typeof(RecruitPanel));
		} else if (isCouncil) {
			CouncilMemberRosterPanel.View ();
		} else {
			SurvivorsRosterPanel.View ();
		}
	}

	void OnDeleteSurvivor ()
	{
		if (_selectedSurvivor != null) {
			Survivor survivor = _selectedSurvivor as Survivor;
			if (survivor != null) {
				// The UI stays locked until the delete call answers. Success unlocks it here, and
				// failure is left to the standard error handler.
				UIMgr.Instance.IsUILocked = true;
				survivor.Delete ((r) => {
					UIMgr.Instance.IsUILocked = false;
					// The selection is cleared before going back, so the council check fails and a
					// deleted survivor returns to the recruit panel or the survivors roster.
					_selectedSurvivor = null;
					OnBackFromDetails ();
				}, ErrorPanel.DoStandardErrorUnlockUI);
			}
		} else {
			SurvivorsRosterPanel.View ();
		}
	}

	void OnDeleteSurvivorBtnClicked ()
	{
		// Deletion runs only after the player confirms this popup.
		ConfirmationPopupPanel.Build ().TTitle ("DeleteSurvivorTitle").TMessage ("DeleteSurvivorDescription").ConfirmText (LanguageManager.Get ("ConfirmBtn")).OnConfirm (OnDeleteSurvivor).Show ();
	}
}
