using System.Collections.Generic;
using System.Text.Json.Nodes;
using TalreRia;
using Map.Input;
using Map.Tiles.Objects;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;
using ServerData.Map.Tiles;
using Core.Utility.GameEvents;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map: the area-of-interest request that follows a camera focus change and fills NodeDataManager (a refused
/// one does not hold up the next), the selection of a touched node and its deselection by a tap elsewhere, the path
/// finder on a nav grid, a survivor agent's target lock, and the WorldTile to world position conversions everything on
/// the map places itself by.
/// </summary>
public class MapTests
{
	static void DestroyAll(List<GameObject> made)
	{
		foreach (GameObject go in made)
		{
			Object.DestroyImmediate(go);
		}
	}

	/// <summary>
	/// What the area of interest works with, as the map scene holds it, where it is not already there: the signed-in
	/// player's config, the map's data managers, and the push subscription manager connected, since the area of
	/// interest listens on a push channel named from the subscriber details that sign-in fetches.
	/// </summary>
	static void EnsureAreaOfInterestWorld(List<GameObject> made)
	{
		TestGame.SignIn();
		TestGame.Call((ok, error) => LoginMessages.Config(ok, error));
		if (!NodeDataManager.exists)
		{
			made.Add(new GameObject("NodeDataManager", typeof(NodeDataManager)));
		}
		if (!RaidingPartyManager.exists)
		{
			made.Add(new GameObject("RaidingPartyManager", typeof(RaidingPartyManager)));
		}
		if (!CharacterDataManager.exists)
		{
			made.Add(new GameObject("CharacterDataManager", typeof(CharacterDataManager)));
		}
		if (TestGame.ConnectPubsub(PubnubSubscriptionManager.instance))
		{
			made.Add(PubnubSubscriptionManager.instance.gameObject);
		}
	}

	/// <summary>The ids of the server stand-in's nodes whose tiles lie in the inclusive tile bounds.</summary>
	static HashSet<long> ServerNodesIn(int minX, int minY, int maxX, int maxY)
	{
		HashSet<long> ids = new HashSet<long>();
		GameServer.Store store = TestGame.Server.Store;
		lock (store.Gate)
		{
			foreach (KeyValuePair<long, JsonObject> node in store.Nodes)
			{
				int x = (int)node.Value["tile"]["x"];
				int y = (int)node.Value["tile"]["y"];
				if (x >= minX && x <= maxX && y >= minY && y <= maxY)
				{
					ids.Add(node.Key);
				}
			}
		}
		return ids;
	}

	/// <summary>The ids of the nodes NodeDataManager holds, each kept under its own tile.</summary>
	static HashSet<long> LoadedNodeIds()
	{
		HashSet<long> ids = new HashSet<long>();
		foreach (INodeData node in NodeDataManager.instance.SerializedNodes)
		{
			Assert.Same(node, NodeDataManager.instance.GetNode(node.Tile));
			ids.Add(node.Id);
		}
		return ids;
	}

	/// <summary>The area-of-interest cells, 16 tiles a side, that NodeDataManager holds nodes in.</summary>
	static HashSet<string> LoadedCells()
	{
		HashSet<string> cells = new HashSet<string>();
		foreach (INodeData node in NodeDataManager.instance.SerializedNodes)
		{
			cells.Add(Mathf.FloorToInt(node.Tile.x / 16f) + "," + Mathf.FloorToInt(node.Tile.y / 16f));
		}
		return cells;
	}

	static HashSet<string> Cells(int left, int bottom, int right, int top)
	{
		HashSet<string> cells = new HashSet<string>();
		for (int x = left; x <= right; x++)
		{
			for (int y = bottom; y <= top; y++)
			{
				cells.Add(x + "," + y);
			}
		}
		return cells;
	}

	[Fact]
	public void CameraFocusChange_RequestsItsAreaOfInterest_AndNodeDataManagerSwapsTheNodes()
	{
		List<GameObject> made = new List<GameObject>();
		EnsureAreaOfInterestWorld(made);
		PubnubSubscriptionManager pubsub = PubnubSubscriptionManager.instance;
		int changes = 0;
		NodeDataManager.NodeDataChangedHandler changed = node => changes++;
		NodeDataManager.instance.NodeDataLoaded += changed;
		NodeDataManager.instance.NodeDataUpdated += changed;
		try
		{
			// Cells are 16 tiles with a range of one cell around the focus: tile (5, 5) is cell (0, 0), so cells
			// -1..1 are asked for, and the map's cells 0..1, tiles 0..31, come back.
			AreaOfInterestManager.instance.UpdateAOIFromCameraFocusPoint(new WorldTile(5, 5));
			TestGame.Pump(() => changes > 0);
			Assert.Equal(Cells(0, 0, 1, 1), LoadedCells());
			Assert.Subset(LoadedNodeIds(), ServerNodesIn(0, 0, 31, 31));

			// Far away, cell (12, 12): the old area's nodes are culled and the new area's loaded.
			changes = 0;
			AreaOfInterestManager.instance.UpdateAOIFromCameraFocusPoint(new WorldTile(200, 200));
			TestGame.Pump(() => changes > 0);
			Assert.Equal(Cells(11, 11, 13, 13), LoadedCells());
			Assert.Subset(LoadedNodeIds(), ServerNodesIn(176, 176, 223, 223));
			// Pushes on the area channel are taken from the new cells only.
			Assert.Contains("((aoi_x >= 11 && aoi_x <= 13) && (aoi_y >= 11 && aoi_y <= 13))", pubsub.FilterExpression);
		}
		finally
		{
			NodeDataManager.instance.NodeDataLoaded -= changed;
			NodeDataManager.instance.NodeDataUpdated -= changed;
			if (AreaOfInterestManager.exists)
			{
				Object.DestroyImmediate(AreaOfInterestManager.instance.gameObject);
			}
			DestroyAll(made);
		}
	}

	[Fact]
	public void RefusedAreaOfInterestRequest_EndsTheRangeChange_SoTheNextFocusChangeLoadsItsNodes()
	{
		List<GameObject> made = new List<GameObject>();
		EnsureAreaOfInterestWorld(made);
		int changes = 0;
		NodeDataManager.NodeDataChangedHandler changed = node => changes++;
		NodeDataManager.instance.NodeDataLoaded += changed;
		NodeDataManager.instance.NodeDataUpdated += changed;
		GameServer.Store store = TestGame.Server.Store;
		JsonObject settings = (JsonObject)store.Config["_server"];
		JsonNode span = settings["max_aoi_span"];
		try
		{
			// With the server's widest range at two cells, the three cells around a focus are refused with 400.
			lock (store.Gate)
			{
				settings["max_aoi_span"] = 2;
			}
			AreaOfInterestManager.instance.UpdateAOIFromCameraFocusPoint(new WorldTile(5, 5));
			TestGame.Pump(() => UIMgr.Instance.FindPanel<ErrorPanel>() != null);
			lock (store.Gate)
			{
				settings["max_aoi_span"] = span;
			}

			AreaOfInterestManager.instance.UpdateAOIFromCameraFocusPoint(new WorldTile(200, 200));
			TestGame.Pump(() => changes > 0);
			Assert.Equal(Cells(11, 11, 13, 13), LoadedCells());
		}
		finally
		{
			lock (store.Gate)
			{
				settings["max_aoi_span"] = span;
			}
			NodeDataManager.instance.NodeDataLoaded -= changed;
			NodeDataManager.instance.NodeDataUpdated -= changed;
			if (AreaOfInterestManager.exists)
			{
				Object.DestroyImmediate(AreaOfInterestManager.instance.gameObject);
			}
			ErrorPanel panel = UIMgr.Instance.FindPanel<ErrorPanel>();
			if (panel != null)
			{
				Object.DestroyImmediate(panel.gameObject);
			}
			DestroyAll(made);
		}
	}

	[Fact]
	public void TouchingANodeSelectsIt_ATapElsewhereDeselectsIt_AndTheNextTapSelectsTheTileUnderTheFinger()
	{
		List<GameObject> made = new List<GameObject>();
		try
		{
			GameObject controllerObject = new GameObject("MapSelection");
			made.Add(controllerObject);
			controllerObject.SetActive(false);
			MapSelectionController controller = controllerObject.AddComponent<MapSelectionController>();
			controller.MapPanelManager = controllerObject.AddComponent<UI.PanelManager.PanelManager>();
			controllerObject.SetActive(true);
			MapObjectSelector selector = (MapObjectSelector)controller.Selector;

			// The camera looks straight down on the centre of tile (12, -7).
			WorldTile underCamera = new WorldTile(12, -7);
			GameObject cameraObject = new GameObject("MapTouchCamera");
			made.Add(cameraObject);
			Camera camera = cameraObject.AddComponent<Camera>();
			cameraObject.transform.position = underCamera.ToWorldPositionCentered() + Vector3.up * 100f;
			cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			GameObject touchObject = new GameObject("MapTouch");
			made.Add(touchObject);
			touchObject.SetActive(false);
			MapTouchManager touch = touchObject.AddComponent<MapTouchManager>();
			touch.TouchCamera = camera;
			touchObject.SetActive(true);

			// A resource node's icon on tile (3, 4).
			INodeData node = NodeFactory.SerealizeNode(new Dictionary<string, object> { { "node_type", 2L } });
			JsonSerializable.Deserialize(node, new Dictionary<string, object>
			{
				{ "id", 77L }, { "node_type", 2L }, { "level", 1L }, { "resource_type", "Food" },
				{ "tile", new Dictionary<string, object> { { "x", 3L }, { "y", 4L } } },
			}, JsonSerializable.ListMode.kReplace);
			TileData tileData = ClassPool<TileData>.Spawn();
			tileData.Node = node;
			GameObject icon = new GameObject("ResourceIcon");
			made.Add(icon);
			MapTileNodeObject nodeObject = icon.AddComponent<MapTileNodeObject>();
			nodeObject.disableList = new GameObject[0];
			nodeObject.TileData = tileData;
			icon.transform.position = node.Tile.ToWorldPositionCentered();

			List<WorldTile?> tileEvents = new List<WorldTile?>();
			GameEventManager.GameEventDelegate<TileSelectedEvent> onTile = e => tileEvents.Add(e.SelectedTile);
			GameEventManager.AddListener(onTile);
			try
			{
				GameEventManager.Raise(new MapTouchedEvent(nodeObject));
				Assert.Same(nodeObject, selector.SelectedObject);

				InputFinger finger = new InputFinger(0, new Vector2(Screen.width / 2f, Screen.height / 2f));
				touch.OnFingerTap(finger);
				Assert.False(selector.HasSelectedObject);
				Assert.False(selector.HasSelectedTile);

				touch.OnFingerTap(finger);
				Assert.Equal(underCamera, selector.SelectedTile);
				Assert.Equal(new WorldTile?[] { underCamera }, tileEvents);
			}
			finally
			{
				GameEventManager.RemoveListener(onTile);
			}
		}
		finally
		{
			DestroyAll(made);
		}
	}

	[Fact]
	public void PathFinder_GoesRoundAWallThroughItsGap_AndFindsNoPathOnceTheWallCloses()
	{
		GameObject go = new GameObject("MapNavData");
		try
		{
			MapNavData navData = go.AddComponent<MapNavData>();
			navData.navData = new BitGrid(8);
			// A wall down column 3 from row 0 to row 6; the only way past it is the gap at (3, 7).
			for (int y = 0; y < 7; y++)
			{
				navData.navData.SetBit(3, y, true);
			}
			RegionVector region = new RegionVector(1, -1);
			NavVector start = new NavVector(1, 1);
			NavVector end = new NavVector(6, 1);
			List<Vector3> path = new List<Vector3>();
			PathFinderFast finder = new PathFinderFast(8);

			Assert.True(finder.FindPath(navData, ref start, ref end, path, region));

			Assert.Equal(end, navData.GetNavVector(path[0]));
			Assert.Equal(start, navData.GetNavVector(path[path.Count - 1]));
			Assert.Contains(new NavVector(3, 7), path.ConvertAll(navData.GetNavVector));
			for (int i = 1; i < path.Count; i++)
			{
				NavVector a = navData.GetNavVector(path[i - 1]);
				NavVector b = navData.GetNavVector(path[i]);
				Assert.False(navData.navData.GetBit(b.x, b.y));
				Assert.InRange(Mathf.Abs(a.x - b.x), 0, 1);
				Assert.InRange(Mathf.Abs(a.y - b.y), 0, 1);
				// A diagonal step never cuts the corner of a blocked cell.
				Assert.False(navData.navData.GetBit(a.x, b.y) || navData.navData.GetBit(b.x, a.y));
			}
			// The cheapest way: 14 steps, of which three are diagonal (the steps into and out of the gap cannot be).
			float length = 0f;
			for (int i = 1; i < path.Count; i++)
			{
				length += Vector3.Distance(path[i - 1], path[i]);
			}
			Assert.Equal((11f + 3f * Mathf.Sqrt(2f)) * MapNavData.subStep, length, 3);

			navData.navData.SetBit(3, 7, true);
			Assert.False(finder.FindPath(navData, ref start, ref end, path, region));
			Assert.Empty(path);
		}
		finally
		{
			Object.DestroyImmediate(go);
		}
	}

	[Fact]
	public void SurvivorAgent_IdleIsAValidTarget_OnceTargetedIsNotUntilItsTargetTimeRunsOut()
	{
		GameObject go = new GameObject("Survivor");
		try
		{
			// Filled in before Awake, as the survivor prefab comes.
			go.SetActive(false);
			MeshAnimSet animSet = ScriptableObject.CreateInstance<MeshAnimSet>();
			animSet.animations = new MeshAnimation[0];
			go.AddComponent<MeshAnimator>().animSet = animSet;
			SurvivorAgent agent = go.AddComponent<SurvivorAgent>();
			agent.animCfg = ScriptableObject.CreateInstance<AgentAnimConfig>();
			go.SetActive(true);

			agent.Poll();
			Assert.True(agent.IsValidTarget(null));

			// A shot holds the target for 1.5 s, counted down by each Poll.
			agent.SetTargeted();
			float targetedAt = Time.time;
			while (!agent.IsValidTarget(null))
			{
				Assert.True(Time.time - targetedAt < 2f, "still targeted after 2 s");
				FramePump.RunFrame();
				agent.Poll();
			}
			Assert.True(Time.time - targetedAt >= 1.49f, "a valid target again before its target time ran out");
		}
		finally
		{
			Object.DestroyImmediate(go);
		}
	}

	[Fact]
	public void WorldTile_AndWorldPosition_RoundTrip_IncludingNegativeTiles()
	{
		WorldTile[] tiles = { new WorldTile(0, 0), new WorldTile(37, 5), new WorldTile(-1, -1), new WorldTile(-17, 16), new WorldTile(15, -16) };
		foreach (WorldTile tile in tiles)
		{
			Assert.Equal(tile, new WorldTile(tile.ToWorldPosition()));
			Assert.Equal(tile, new WorldTile(tile.ToWorldPositionCentered()));
			// The far corner of a tile still belongs to it.
			Assert.Equal(tile, new WorldTile(tile.ToWorldPosition() + new Vector3(0.999f, 0f, 0.999f) * LocalTile.sTileSize));
			LocalTile local = tile.ToTileVector();
			Assert.InRange(local.x, 0, 15);
			Assert.InRange(local.y, 0, 15);
			Assert.Equal(tile, new WorldTile(tile.ToRegionVector(), local));
		}
	}
}
