/*
 * Popup where the player types map coordinates and either moves the map camera there or, when
 * opened through EnterForTeleport, asks the server to place a teleport at them. OnEnter fills the
 * inputs with the character's tile unless EnterWithCoordinates filled them first, using a flag
 * that lasts one opening. A successful go fades the screen, closes the overview map if it is open,
 * then closes this panel. Invalid input only shows the feedback object.
 */
using System.Collections.Generic;
using ServerData.Map.Nodes;
using UI.Panels;
using UnityEngine;

public class GotoPanel : UIPanel
{
	public TMPro.TextMeshProUGUI currLocationTxt;
	public TMPro.TMP_InputField xInput;
	public TMPro.TMP_InputField yInput;
	public GameObject feedbackObject;
	public UnityEngine.UI.Button goBtn;
	
	/// <summary>
	/// Set by EnterWithCoordinates so the next OnEnter keeps those values instead of the
	/// character's tile; OnEnter clears it again.
	/// </summary>
	private bool hasCoords = false;
	/// <summary>
	/// Non-null only while opened through EnterForTeleport; OnExit clears it, so a later plain open
	/// moves the camera instead.
	/// </summary>
	private Teleport teleport;
	public override UIConfig.LayerNames Layer
	{
		get { return UIConfig.LayerNames.Popup; }
	}

	// Use this for initialization
	void Start ()
	{
		feedbackObject.SetActive(false);
		EscapeButton.onClick.AddListener(Close);
		goBtn.onClick.AddListener(OnGotoClick);
	}
	
	protected override void OnEnter()
	{
		if(!this.hasCoords)
		{
			feedbackObject.SetActive(false);
			string x = Character.Instance.worldTile.x.ToString();
			string y = Character.Instance.worldTile.y.ToString();
			xInput.text = x;
			yInput.text = y;
			currLocationTxt.text = "Current Location: " + x + "/" + y;	
		}
		hasCoords = false;
		base.OnEnter();
	}

	public void EnterWithCoordinates(Vector2 coords)
	{
		feedbackObject.SetActive(false);
		xInput.text = coords.x.ToString();
		yInput.text = coords.y.ToString();
		hasCoords = true;
		
		Open();
	}

	public void EnterForTeleport( Teleport teleport )
	{
		this.teleport = teleport;

		Open();
	}

	protected override void OnExit()
	{
		var ompanel = UIMgr.Instance.FindPanel<HudOverviewMap>();
		if (ompanel.Entered)
		{
			ompanel.TouchManagerSubscribe();
		}

		this.teleport = null;

		base.OnExit();
	}

	public void CloseAndGoto()
	{
		StartCoroutine( CloseRoutine() );
	}

	private System.Collections.IEnumerator CloseRoutine()
	{
		if(!SceneFader.instance.locked)
		{
			SceneFader.FadeIn(0.3f, Color.black, 0f);
		}
		
		if(!SceneFader.instance.locked)
		{
			SceneFader.FadeOut(0.4f, Color.black, 0.7f);
		}
		// The 0.5 s wait falls after the 0.3 s fade and before the 0.7 s delay of the second fade,
		// so the panels close in that gap.
		yield return Yielders.Seconds(0.5f);
		
		HudOverviewMap om = UIMgr.Instance.FindPanel<HudOverviewMap>();
		if (om.Entered)
		{
			om.TouchManagerSubscribe();
			om.Close();
		}

		Close();
		yield break;
	}

	public void OnGotoClick()
	{
		int newX;
		int newY;
		// Accepts x in 0..512 and y in 0..1024 inclusive; for example 600/10 or a non-number shows
		// feedback and keeps the panel open.
		if (int.TryParse(xInput.text, out newX) && int.TryParse(yInput.text, out newY)
			&& newX >= 0 && newY >= 0 && newX <= 512 && newY <= 1024)
		{
			var teleport = this.teleport;
			
			if ( teleport != null )
			{
				// In this branch the panel closes only in the success callback, once the server
				// accepts the placement.
				ConsumableMessages.UsePlacementTeleport( teleport.Symbol, newX, newY, 
					(response) => { this.CloseAndGoto(); }, ErrorPanel.DoStandardErrorUnlockUI );
			}
			else
			{
				// Without a teleport the camera moves at once while the close routine runs.
				CloseAndGoto();
				MapCamera.Instance.Goto(new WorldTile(newX, newY));
			}
		}
		else
		{
			feedbackObject.SetActive(true);
		}
	}
}
