/*
 * In Awake, builds one controller and gives it to both the view and the panel, linking them before
 * either is used.
 */
using UnityEngine;

public class WellnessTroopSelectorLoader : MonoBehaviour {

    public WellnessTroopSelectorView view;
    public WellnessDetailsPanel panel;

    WellnessTroopSelectorController _controller;

    void Awake() {
        _controller = new WellnessTroopSelectorController( view, panel );

        view.Controller = _controller;
        panel.TroopSelectorController = _controller;
    }
}
