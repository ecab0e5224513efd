/*
 * A spinner panel tied to the UI lock. While it is enabled, it listens to UIMgr's lock changes: it
 * opens after a 0.25-second delay when the UI locks and closes when the UI unlocks.
 */
using System.Collections;
using UnityEngine;

public class LoadingServerPanel : UIPanel {
    public LoadingServerPrefab spinner;

    public override UIConfig.LayerNames Layer {
        get { return UIConfig.LayerNames.Confirmations; }
    }

    protected override void OnEnter() {
        base.OnEnter();
        spinner.Play(false, true, null);
    }

    /// <summary>
    /// The spinner is stopped before the base exit runs.
    /// </summary>
    protected override void OnExit() {
        spinner.Stop();
        base.OnExit();
    }

    private void OnEnable() {
        UIMgr.Instance.OnUILockedChanged += OnUILocked;
    }

    private void OnDisable() {
        UIMgr.Instance.OnUILockedChanged -= OnUILocked;
    }

    /// <summary>
    /// StopAllCoroutines cancels any pending delayed open. A lock released within 0.25 s therefore
    /// never shows the spinner, and repeated locks do not stack opens.
    /// </summary>
    private void OnUILocked(bool locked) {
        StopAllCoroutines();
        if (locked) {
            StartCoroutine(OpenAfterDelay());
        } else {
            Close();
        }
    }

    private IEnumerator OpenAfterDelay() {
        yield return Yielders.Seconds(0.25f);
        Open();
    }
}
