/*
 * Shows a popup for one timer, listing the speedup items that timer accepts and a free-completion
 * button that stays locked until the timer reaches its free range. View stores the timer and an
 * optional handler on the shared panel before Open, because OnEnter subscribes to the timer's
 * Changed and Deleted events and reads the timer straight away. Each Changed event reruns
 * ConfigureTimer, which restarts two realtime waits: one rechecks the free button when the free
 * range begins, and the other closes the panel when time runs out. OnExit unsubscribes, stops both
 * waits and drops the handler.
 */
using AlvaTra;
using UI.FloatyText;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpPanel : UIPanel, VirtualList.IListSource
{
	public VirtualList.AbstractVirtualList items;
	public TMPro.TextMeshProUGUI headerTitleTxt;
	public TimerDisplay originalTimer;
	public Button freeBtn;
	public GameObject lockIcon;
	public TMPro.TextMeshProUGUI freeBtnTxt;

	public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

	public static void View(AlvaTra.Timer timer, System.Action freeOrCompleteHandler = null)
	{
		var panel = UIMgr.Instance.FindPanel<SpeedUpPanel>();

		panel.timer = timer;
		panel.freeOrCompleteHandler = freeOrCompleteHandler;
		panel.Open();
	}

	Timer timer;
	List<TimerSpeedupArchetype> currentSpeedups;
	Coroutine freeZoneCoroutine, completeCoroutine;
	System.Action freeOrCompleteHandler;

	#region VirtualList.IListSource implementation
	/// <summary>
	/// The virtual list calls Count and SetItem back after PopulateSpeedupList passes this panel as
	/// its source, so both depend on currentSpeedups being filled first.
	/// </summary>
	public int Count { get { return currentSpeedups.Count; } }

	public void SetItem(GameObject view, int index)
	{
		var item = currentSpeedups[index];
		var x = view.GetComponent<TimerSpeedupArchetypeDisplay>();
		x.Set(timer, item);
	}
	#endregion

	void Start()
	{
		headerTitleTxt.text = LanguageManager.Get("SpeedUpPanelHeader");
		EscapeButton.onClick.AddListener(Close);
		freeBtn.onClick.AddListener(  OnFree);
	}

	protected override void OnEnter()
	{
		base.OnEnter();

		timer.Changed += ConfigureTimer;
		timer.Deleted += Close;

		ConfigureTimer();
		PopulateSpeedupList();
	}

	protected override void OnExit()
	{
		base.OnExit();

		ClearTimer();
		StopCoroutines();

		// Clear callback after using it.
		freeOrCompleteHandler = null;
	}

	void ClearTimer()
	{
		originalTimer.Clear();

		timer.Changed -= ConfigureTimer;
		timer.Deleted -= Close;
		timer = null;
	}

	void StopCoroutines()
	{
		if (freeZoneCoroutine != null) {
			StopCoroutine(freeZoneCoroutine);
			freeZoneCoroutine = null;
		}
		if (completeCoroutine != null) {
			StopCoroutine(completeCoroutine);
			completeCoroutine = null;
		}
	}

	void StartCoroutines()
	{
		// Stopping any running waits first keeps repeated Changed events from stacking duplicate
		// coroutines.
		StopCoroutines();


		if(timer.supportsFreeSpeedup && !timer.InFreeSpeedupRange) {
			freeZoneCoroutine = StartCoroutine(WaitAndEnableFreeButton(timer.SecondsFromFree));
		}

		if (timer.IsIncomplete) {
			completeCoroutine = StartCoroutine(WaitAndClosePanel(timer.secondsRemaining.SecondsFromNow));
		}
	}

	/// <summary>
	/// WaitForSecondsRealtime ignores Time.timeScale, so the wait follows wall-clock seconds, as
	/// the timer does.
	/// </summary>
	IEnumerator WaitAndEnableFreeButton(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		ConfigureFree();
	}

	IEnumerator WaitAndClosePanel(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		Close();
	}

	void ConfigureFree()
	{
		freeBtn.gameObject.SetActive(timer.supportsFreeSpeedup);
		lockIcon.gameObject.SetActive(!timer.InFreeSpeedupRange);
	}

	void ConfigureTimer()
	{
		// A timer that is already complete goes straight to completion and skips the display
		// update below.
		if (timer.IsComplete) {
			OnComplete();
			return;
		} else {
			ConfigureFree();
			StartCoroutines();
		}


		originalTimer.Set(timer, null, null, null);
	}

	void PopulateSpeedupList()
	{
		currentSpeedups = new List<TimerSpeedupArchetype>();

		var cache = ItemArchetypeCache.Instance;
		for (int i = 0; i < cache.archetypes.Count; i++) {
			var speedup = cache.archetypes[i] as TimerSpeedupArchetype;

			// Only cached archetypes that are speedups and that this timer accepts are listed.
			if (speedup != null && timer.AcceptsSpeedup(speedup)) {
				currentSpeedups.Add(speedup);
			}
		}

		currentSpeedups.Sort(TimerSpeedupArchetype.StandardCompare);

		items.SetSource(this);
	}

	void OnFree()
	{
		// If the timer is not in the free timer range, bail.
		if (timer.InFreeSpeedupRange == false)
		{
			FloatyTextManager.instance.ShowUIText(new FloatyTextData(LanguageManager.Get("SpeedUpPanelFreeTime", Timestamp.FormatSecondsFromNow((int)timer.SecondsFromFree)), freeBtn.transform.position, 1.0f, new Vector3(0, 20, 0), Style: TextStylerTWD.StyleType.NormalBody, Effects: new IFloatyTextEffect[] { new FloatyTextScaleEffect(Vector3.one, new Vector3(2, 2, 2)), new FloatyTextColorEffect(ResourceConfig.LOSE_RESOURCES_COLOR, new Color(1.0f, 0.0f, 0.0f, 0.0f)) }));
			return;
		}
		OnComplete();
	}

	void OnComplete()
	{
		// If the caller passed in their own handler, bypass the server request and
		// simply call their handler.
		if(freeOrCompleteHandler != null)
		{
			// The handler is copied and cleared before Close, because OnExit also nulls the field.
			// It then runs after the panel has closed, and clearing it first means a second
			// completion cannot invoke it again.
			var h = freeOrCompleteHandler;
			freeOrCompleteHandler = null;
			Close();

			h();
		}
		// Otherwise, trigger the completion on the server.
		else {
			// Input stays locked until OnCompleteResponse or the standard error handler unlocks
			// it.
			UIMgr.Instance.IsUILocked = true;
			timer.Complete(OnCompleteResponse, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}

	void OnCompleteResponse(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;
		Close();
	}
}
