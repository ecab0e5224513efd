/*
 * Creates one PlotterController on Awake and shares it with both the view and the plot selector
 * panel.
 */
using UnityEngine;

public class PlotterLoader : MonoBehaviour 
{
	public PlotSelectorPanel	plotSelectorPanel;
	public PlotterView			view;

	PlotterController _controller;

	private void Awake() 
	{
		_controller = new PlotterController(view);
		view.Controller = _controller;
		plotSelectorPanel.plotterController = _controller;
	}
}
