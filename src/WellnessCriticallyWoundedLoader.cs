/*
 * On Awake, creates one controller for the view and hands that same instance to both the view and
 * the details panel, so they share its hospital and survivor state.
 */
using UnityEngine;

public class WellnessCriticallyWoundedLoader : MonoBehaviour
{
    public WellnessCriticallyWoundedView view;
    public WellnessDetailsPanel panel;

    WellnessCriticallyWoundedController _controller;
    
    void Awake()
    {
        _controller = new WellnessCriticallyWoundedController(view);
        view.Controller = _controller;
        panel.CriticallyWoundedController = _controller;
    }

}
