/*
 * Models one player building on the client. Its fields are filled from server JSON through
 * Serialize and read back through the IBuilding accessors. Design data comes lazily from a
 * BuildingDesc looked up by descID and cached until the next Serialize clears it. Status is never
 * stored: GetBuildingState works it out on each call from the builder timer, the character's
 * production timer, builder availability and the next level's requirements, and the state checks
 * such as CanBuildOrUpgrade and IsConstructing build on that result. InstantAction and FreeAction
 * finish the current timer and show a floaty success message in their response callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AlvaTra;
using ServerData.Commerce;
using ServerData.Buildings;

public class Building : JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable, ServerData.Buildings.IBuilding
{
	public int id;
	public string symbol;

	private BuildingType type;

	private int level;

	public int descID;

	public ImageRef building_icon;
	public ImageRef action_icon;

	private string levelPrefab;

	/// <summary>
	/// Owner payload attached to timers owned by a building; it carries only the action string read
	/// from the "action" key.
	/// </summary>
	public class TimerOwnerData : JsonSerializable.ISerializable, Timer.BaseOwnerData
	{
		public string	action;

		public TimerOwnerData()
		{
		}

		virtual public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("action", ref action);
		}
	}

	/// <summary>
	/// Reads the nested "data" object into a new TimerOwnerData and hands it back as the base
	/// owner-data type, so each timer gets its own instance.
	/// </summary>
	public static Timer.BaseOwnerData SerializeTimerData(JsonSerializable.IStreamSerializer s)
	{
		TimerOwnerData data = new TimerOwnerData();
		s.Serialize("data", ref data);
		return data;
	}

	public int Id()
	{
		return id;
	}

	public long SerializationID
	{
		get
		{
			return id;
		}
	}

	public string Symbol()
	{
		return symbol;
	}

	public virtual string ActionText()
	{
		return Desc().action_text;
	}

	public BuildingType Type()
	{
		return type;
	}

	public int Level()
	{
		return level;
	}

	public int DescId()
	{
		return descID;
	}

	public ImageRef BuildingIcon()
	{
		return building_icon;
	}

	public ImageRef ActionIcon()
	{
		return action_icon;
	}

	public string LevelPrefab()
	{
		return levelPrefab;
	}

	/// <summary>
	/// Raised from Serialize with the new level, only when the "level" serializer call returns
	/// true.
	/// </summary>
	public event System.Action<int> LevelChanged;

	public virtual void Serialize(JsonSerializable.IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("symbol", ref symbol);
		s.Serialize("desc_id", ref descID);
		s.SerializeEnum ("type", ref type);
		// The serializer's bool result gates the event, so passes that return false for "level"
		// raise nothing.
		if (s.Serialize("level", ref level))
		{
			if (LevelChanged != null) LevelChanged(level);
		}
		s.Serialize("building_icon", ref building_icon);
		s.Serialize("action_icon", ref action_icon);
		s.Serialize("level_prefab", ref levelPrefab);

		// Clears the cached description because descID may have just been rewritten; the next
		// Desc() call looks it up again.
		_desc = null;
	}

	protected BuildingDesc _desc;
	/// <summary>
	/// Looks the description up once and caches it; if the lookup yields null, nothing sticks and
	/// the lookup repeats on every call.
	/// </summary>
	public BuildingDesc Desc()
	{
		if (_desc != null) return _desc;

		_desc = GameData.Instance.BuildingDescForID(descID);
		return _desc;
	}

	public BuildingDesc.Level CurrentDescLevel()
	{
		// GetLevel matches on the level value, not the list index, and returns null when the
		// description has no such level; Power() dereferences the result directly.
		return Desc().GetLevel(level);
	}

	public BuildingDesc.Level NextDescLevel()
	{
		return Desc().GetLevel(level + 1);
	}

	public virtual bool IsPlotRevertable()
	{
		return false;
	}

	/// <summary>
	/// States in which the builder timer has finished an upgrade, first build or demolition;
	/// ShouldAutoCompleteBuildingUpgrade tests membership here.
	/// </summary>
	private static readonly List<BuildingState> autoCompleteUpgradeStates = new List<BuildingState>(){ BuildingState.Upgraded, BuildingState.Built, BuildingState.Deleted};
	/// <summary>
	/// States in which building or upgrading may be offered; CanBuildOrUpgrade also requires that a
	/// next level exists.
	/// </summary>
	private static readonly List<BuildingState> buildingStatesForBuildAndUpgrade = new List<BuildingState>() { BuildingState.Active, BuildingState.Unbuilt, BuildingState.ReadyToBuild, BuildingState.ReadyToUpgrade };

	public bool IsMaxLevel()
	{
		// Max level means the description has no entry for level + 1; with levels 1 to 5 defined,
		// a level-5 building returns true.
		return !Desc().DoesLevelExist(level + 1);
	}

	public int Power()
	{
		return CurrentDescLevel().power;
	}

	public virtual int GetBuildingNotifications()
	{
		return 0;
	}

	public Timer GetBuilderTimer()
	{
		return Builder.TimerForBuilding(this.id);
	}

	public Timer GetProductionTimer()
	{
		return Character.Instance.TimerFor(Timer.OwnerType.Building, this.id);
	}

	/// <summary>
	/// Shared sentinel distinct from null, so a null plot result can still be cached and stop later
	/// rescans.
	/// </summary>
	private static PlotInfo UnsetPlotInfo = new PlotInfo();
	private PlotInfo _cachedPlotInfo = UnsetPlotInfo;

	public PlotInfo GetPlotInfo()
	{
		if (_cachedPlotInfo == UnsetPlotInfo)
		{
			// Every building implementing IPlattleOwner is asked in turn, and the first whose
			// plattle knows this building supplies the result. TryGetPlotInfo writes its out value
			// straight into the cache on every call, so after a full unsuccessful scan the cache
			// holds whatever the last owner wrote and later calls skip the scan.
			IList<ServerData.Buildings.IPlattleOwner> plattles = Character.Instance.BuildingManager.GetBuildings<ServerData.Buildings.IPlattleOwner>();
			for(int i = 0; i < plattles.Count; ++i)
			{
				ServerData.Buildings.IPlattleOwner target = plattles[i];
				if (target.Plattle.TryGetPlotInfo(this, out _cachedPlotInfo)) return _cachedPlotInfo;
			}
		}
		return _cachedPlotInfo;
	}

	public bool IsInPlot()
	{
		return GetPlotInfo() != null;
	}

	public bool HasTimer()
	{
		return IsUpgrading() || IsProducing();
	}

	/// <summary>
	/// The builder timer wins over the production timer. This throws when neither exists, so
	/// callers test HasTimer first, as ShouldFreeCompleteBuildingUpgrade does.
	/// </summary>
	public Timer GetTimer()
	{
		Timer timer = GetBuilderTimer();
		if (timer != null) return timer;

		timer = GetProductionTimer();
		if (timer != null) return timer;

		throw new System.Exception("Could not find a timer for this building");
	}

	public bool CanBuildOrUpgrade()
	{
		BuildingState state = GetBuildingState();
		return buildingStatesForBuildAndUpgrade.Contains(state) && !IsMaxLevel();
	}

	public bool IsReadyToUpgrade()
	{
		// A free builder anywhere on the character is required, and a building already under a
		// builder timer never counts as ready.
		if (!Character.Instance.HasFreeBuilder() || IsUpgrading()) return false;

		return !IsMaxLevel() && NextDescLevel().IsSatisfied();
	}

	public virtual bool ShouldFreeCompleteBuildingUpgrade()
	{
		if (!HasTimer()) return false;
		Timer timer = GetTimer();
		// Free completion needs both a timer that supports free speedup and a remaining time
		// inside the free range.
		return timer.supportsFreeSpeedup && timer.InFreeSpeedupRange;
	}

	public virtual bool ShouldAutoCompleteBuildingUpgrade()
	{
		BuildingState state = GetBuildingState();
		return autoCompleteUpgradeStates.Contains(state);
	}

	public virtual bool ShouldAutoCompleteBuildingAction()
	{
		return false;
	}

	public bool IsUpgrading()
	{
		return GetBuilderTimer() != null;
	}

	public bool IsProducing()
	{
		return GetProductionTimer() != null;
	}

	/// <summary>
	/// Checks run in priority order: builder timer, then production timer, then readiness, then
	/// idle. With a builder timer, level above 0 means upgrade, and at level 0 the demolish flag
	/// separates deleting from a first build. A builder timer without Builder owner data falls
	/// through to the production check. Example: level 3, no timers, a free builder and a satisfied
	/// next level gives ReadyToUpgrade.
	/// </summary>
	public virtual BuildingState GetBuildingState()
	{
		Timer buildingTimer = GetBuilderTimer();
		if (buildingTimer != null)
		{
			Builder.TimerOwnerData data = buildingTimer.ownerData as Builder.TimerOwnerData;
			if (data != null)
			{
				if (level > 0)
				{
					return buildingTimer.IsComplete ? BuildingState.Upgraded : BuildingState.Upgrading;
				}
				if (data.IsDemolishing)
				{
					return buildingTimer.IsComplete ? BuildingState.Deleted : BuildingState.Deleting;
				}
				return buildingTimer.IsComplete ? BuildingState.Built : BuildingState.Building;
			}
		}

		Timer productionTimer = GetProductionTimer();
		if (productionTimer != null)
		{
			return productionTimer.IsComplete ? BuildingState.Completed : BuildingState.Producing;
		}

		if (IsReadyToUpgrade())
		{
			return level == 0 ? BuildingState.ReadyToBuild : BuildingState.ReadyToUpgrade;
		}

		return level == 0 ? BuildingState.Unbuilt : BuildingState.Active;
	}

	public virtual UnityEngine.Events.UnityAction GetBuildingAction()
	{
		// Returns a no-op delegate rather than null; subclasses override this together with
		// HasBuildingAction.
		return DoNothing;
	}

	private void DoNothing()
	{
		
	}

	public virtual bool HasBuildingAction() {
		return false;
	}

	public virtual void InstantAction() {
		Timer timer = GetTimer();
		if (timer != null) {
			// ForceComplete here does not lock the UI, but the success callback still unlocks it.
			timer.ForceComplete(OnFreeBuildingTimerCompleted, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}

	public virtual void FreeAction() {
		Timer timer = GetTimer();
		if (timer != null) {
			// The UI is locked before the completion request, and OnFreeBuildingTimerCompleted
			// unlocks it on success.
			UIMgr.Instance.IsUILocked = true;
			timer.Complete(OnFreeBuildingTimerCompleted, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}

	protected void OnFreeBuildingTimerCompleted(NetMsg.Response response) {
		UIMgr.Instance.IsUILocked = false;
		// The level read here is the one current when the response arrives. Level 1 counts as a
		// fresh build, and any other level gets the upgrade banner.
		string successBanner = level == 1 ? LanguageManager.Get("BuildingBuildSuccess", Desc().name):LanguageManager.Get("BuildingUpgradeSuccess", Desc().name);
		Core.Utility.GameEvents.GameEventManager.Raise(new AlvaTra.UI.Scripts.HUD.HudFloatyMessage() {floatyMessage = successBanner });
	}

	public bool IsConstructing()
	{
		BuildingState state = GetBuildingState();
		// Covers every builder-timer state, both in progress and finished, for builds, upgrades
		// and demolitions.
		if (state == BuildingState.Building || state == BuildingState.Built || state == BuildingState.Upgrading || state == BuildingState.Upgraded || state == BuildingState.Deleting || state == BuildingState.Deleted)
		{
			return true;
		}
		return false;
	}
}
