/*
 * Popup that lists every march speed-boost archetype for one raiding party and shows the party's
 * timer. View finds the panel, requires a RaidingParty and opens it. OnEnter subscribes to the
 * party's events, sets up the timer and builds the sorted list, which the virtual list reads
 * through Count and SetItem. The panel closes when the party is deleted, when its next relevant
 * time is already complete, or when a coroutine waiting for that time finishes. OnExit
 * unsubscribes, drops the party and stops the coroutine.
 */
using VirtualList;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using ServerData.GameData;
using ServerData.Map.Nodes;
using ServerData;

public class MarchSpeedUpPanel : UIPanel, IListSource {
	public AbstractVirtualList items;

	public TextMeshProUGUI headerTitleTxt;
	public TimerDisplay originalTimer;

	private List<MarchSpeedBoostArchetype> currentSpeedups;

	private RaidingParty raidingParty;
	private Coroutine completeCoroutine;

	public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

	public static void View(RaidingPartyPublic raidingParty) {
		MarchSpeedUpPanel panel = UIMgr.Instance.FindPanel<MarchSpeedUpPanel>();
		// The "as" cast gives null for any other RaidingPartyPublic, so the check below throws
		// instead of opening a panel with no party.
		panel.raidingParty = raidingParty as RaidingParty;
		if (panel.raidingParty == null) { throw new System.ArgumentException("Attempt to open MarchSpeedUpPanel with RaidingPartyPublic that cannot be cast to RaidingParty"); }
		panel.Open();
	}

	public int Count
	{
		get { return currentSpeedups.Count; }
	}

	public void SetItem(GameObject view, int index)
	{
		MarchSpeedBoostArchetype speedup = currentSpeedups[index];
		MarchSpeedBoostArchetypeDisplay entry = view.GetComponent<MarchSpeedBoostArchetypeDisplay>();
		entry.Set(raidingParty, speedup);
	}

	void Start () {
		headerTitleTxt.text = LanguageManager.Get ("SpeedUpPanelHeader");
		EscapeButton.onClick.AddListener(Close);
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		// ClearState removes both handlers before it nulls the party, so a closed panel no longer
		// reacts to that party.
		raidingParty.Changed += ConfigureTimer;
		raidingParty.Deleted += Close;
		ConfigureTimer();
		PopulateSpeedupList ();
	}

	protected override void OnExit()
	{
		base.OnExit();
		ClearState();
		StopCoroutines();
	}

	private void ClearState()
	{
		originalTimer.Clear();
		raidingParty.Changed -= ConfigureTimer;
		raidingParty.Deleted -= Close;
		raidingParty = null;
	}

	private void StopCoroutines()
	{
		if (completeCoroutine != null) { StopCoroutine (completeCoroutine); completeCoroutine = null; }
	}

	private void StartCoroutines()
	{
		// Stopping first means repeated Changed events leave at most one pending close coroutine.
		StopCoroutines();
		Timestamp next = raidingParty.NextRelevantTime();
		if (next.IsIncomplete) {
			completeCoroutine = StartCoroutine (WaitAndClosePanel (next.SecondsFromNow));
		}
	}

	private IEnumerator WaitAndClosePanel(float delay) {
		// Realtime wait, so the close still fires on schedule when Time.timeScale is changed.
		yield return new WaitForSecondsRealtime (delay);
		Close ();
	}

	private void ConfigureTimer()
	{
		Timestamp fromTime = raidingParty.NextRelevantTime();
		if (fromTime.IsComplete) {
			Close();
			return;
		}
		StartCoroutines();
		// The duration spans the whole current state, from stateStartAt to stateEndAt, while
		// counting starts from the next relevant time.
		Timestamp.Duration duration = new Timestamp.Duration(raidingParty.stateStartAt, raidingParty.stateEndAt);
		originalTimer.SetWithDuration(fromTime, duration, null);
	}

	private void PopulateSpeedupList() {
		currentSpeedups = new List<MarchSpeedBoostArchetype> ();
		List<ItemArchetype> archetypes = ItemArchetypeCache.Instance.archetypes;
		for (int i = 0; i < archetypes.Count; i++) {
			MarchSpeedBoostArchetype cast = archetypes [i] as MarchSpeedBoostArchetype;
			if (cast != null) {
				currentSpeedups.Add (cast);
			}
		}
		// The sort runs before SetSource, so SetItem indexes map onto the sorted order.
		currentSpeedups.Sort (MarchSpeedBoostArchetype.StandardCompare);
		items.SetSource (this);
	}
}
