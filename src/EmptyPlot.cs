/*
 * Tapping an empty plot does one of two things. If its upgrade timer has finished, it completes
 * it, which reverts the plot and shows a floaty confirmation. Otherwise it opens the plot selector
 * for the building that owns the plot.
 */
using UI.FloatyText;
using UnityEngine.Events;
using UnityEngine;

public class EmptyPlot : Building 
{
	public override UnityAction GetBuildingAction() 
	{
		return TryCompleteBuilding;
	}

	private void TryCompleteBuilding()
	{
		// The timer is fetched only while upgrading, and the check below repeats IsUpgrading
		// before reading it, so a null timer is never dereferenced.
		AlvaTra.Timer itsTimer = IsUpgrading() ? GetTimer() : null;
		if(IsUpgrading() && itsTimer.IsComplete)
		{
			TimerMessages.Complete(itsTimer.id, OnPlotReverted, ErrorPanel.DoStandardError);
		}
		else
		{
			var plotInfo = this.GetPlotInfo();
			if(plotInfo != null)
			{
				var plotOwner = Character.Instance.BuildingManager.GetBuilding(plotInfo.OwnerId);
				PlotSelectorPanel.Open(plotOwner as ServerData.Buildings.IPlattleOwner, plotOwner, plotInfo);
			}
		}
	}

	public override bool ShouldAutoCompleteBuildingAction ()
	{
		return true;
	}

	/// <summary>
	/// The confirmation text grows to twice its size while fading from the primary text colour to
	/// transparent white.
	/// </summary>
	private void OnPlotReverted(NetMsg.Response success)
	{
		// Display Floaty text that the plot has been removed        
        var data = new FloatyTextData(LanguageManager.Get("RemovePlotCompleteTxt"),
            TextStylerTWD.StyleType.LargeBody,
            new IFloatyTextEffect[] {
                new FloatyTextScaleEffect(Vector3.one, new Vector3(2,2,2)),
                new FloatyTextColorEffect(UIConfig.UIColor.PrimaryText, new Color(1,1,1,0))
            });

        SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText(data);
    }
}
