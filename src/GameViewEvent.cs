/*
 * A game event that asks for a switch to the base or map view, optionally focused on a building or
 * a map node filter. Each constructor records the current GameController state as the previous
 * state, and GetDelay compares the two. Static instances cover plain base and map switches.
 */
using Core.Utility.GameEvents;
using Game;
using ServerData.Buildings;
using ServerData.Map.Nodes;

public partial class GameViewEvent : GameEvent 
{
	public GameState	PreviousViewState;
	public GameState	ViewState;
	public bool			UseFade;

	IBuilding		_building;
	public NodeDataManager.NodeFilter NodeFilter;

	/// <summary>
	/// These instances are created once, so their PreviousViewState is the state at the time the
	/// class was first initialised, not the state when they are raised.
	/// </summary>
	public static readonly GameViewEvent BaseFade = new GameViewEvent(GameState.BASE);
	public static readonly GameViewEvent BaseNoFade = new GameViewEvent(GameState.BASE) {UseFade = false};

	public static readonly GameViewEvent MapFade = new GameViewEvent(GameState.MAP);
	public static readonly GameViewEvent MapNoFade = new GameViewEvent(GameState.MAP) {UseFade = false};

	public GameViewEvent(GameState theViewState) 
	{
		ViewState = theViewState;
		PreviousViewState = GameController.State;
	}

	public GameViewEvent(IBuilding theBuilding) : this(GameState.BASE) 
	{
		_building = theBuilding;
	}

	public GameViewEvent(NodeDataManager.NodeFilter nodeFilter) : this(GameState.MAP) 
	{
		NodeFilter = nodeFilter;
	}

	public bool HasTeleportParams() {
		return TeleportParams != null;
	}

	/// <summary>
	/// True when either a building or a node filter was supplied.
	/// </summary>
	public bool DoGenerateTeleportParams() {
		return _building != null || NodeFilter != null; 
	}

	/// <summary>
	/// Changing view waits 0.6 + 0.06 = 0.66 seconds. Staying in the same view waits 0.
	/// </summary>
	public float GetDelay() 
	{
		return PreviousViewState != ViewState ? 0.6f + 0.06f : 0.0f;
	}

	/// <summary>
	/// Avoids reopening the base UI when it already shows this building.
	/// </summary>
	private void OnCompleteOpenBaseUI() 
	{
		if (BaseUIPanel.IsShowing(_building)) 
		{
			return;
		}
		BaseUIPanel.Show(_building, false);
	}
}
