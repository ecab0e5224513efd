/*
 * Polls every building's state once a second, after an initial five-second wait, and raises a
 * clickable notification toast when a building moves into Produced, Upgraded or Built. The
 * coroutine started in Awake compares each building's current state with a per-id cache and queues
 * an update record for each qualifying change. After the scan it drains the queue into
 * notification game events. Each record keeps the building id and the manager, so its click
 * handler can look the building up again and go to it through BuildingManager.GoTo. Awake must
 * fetch the building manager before polling starts, because every pass reads it.
 */
using AlvaTra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.Notifications;

using ServerData.Buildings;

public class BuildingStateTracker : SingletonMonoBehaviour<BuildingStateTracker, DontCreateOnRequest>
{
    /// <summary>
    /// Holds what one toast needs: the message, the building id, and the manager used to resolve
    /// that id when the toast is clicked.
    /// </summary>
    private class BuildingStateUpdateInfo
    {
        public int id;
        public string messageToast;
        public IBuildingManager buildingManager;

        /// <summary>
        /// The delegate looks the building up by id only when the notification is clicked, so it
        /// uses the buildings present at that moment, not those present when the toast was queued.
        /// </summary>
        public NotificationClickedHandler GetClickHandler()
        {
            return new NotificationClickedHandler(
                delegate (INotification notification)
                {
                    IBuilding building = buildingManager.GetBuilding(id);
                    BuildingManager.GoTo(building);
                });
        }
    }

    /// <summary>
    /// Last seen state for each building id. A building seen for the first time only seeds this
    /// entry and never raises a toast.
    /// </summary>
    private Dictionary<int, BuildingState> _buildingStatesCache;

    private IBuildingManager _buildingManager;
    private Queue<BuildingStateUpdateInfo> _buildingStateUpdateInfos;
    /// <summary>
    /// Only changes into these states raise toasts; changes into any other state just update the
    /// cache.
    /// </summary>
    private HashSet<BuildingState> BuildingStatesToRaiseToastOn;

    public BuildingStateTracker()
        : base()
    {
        _buildingStatesCache = new Dictionary<int, BuildingState>();
        _buildingStateUpdateInfos = new Queue<BuildingStateUpdateInfo>();

        HashSet<BuildingState> buildingStatesToRaiseToastOn = new HashSet<BuildingState>();
        buildingStatesToRaiseToastOn.Add(BuildingState.Produced);
        buildingStatesToRaiseToastOn.Add(BuildingState.Upgraded);
        buildingStatesToRaiseToastOn.Add(BuildingState.Built);

        BuildingStatesToRaiseToastOn = buildingStatesToRaiseToastOn;
    }

    public override void Awake()
    {
        base.Awake();
        // The coroutine reads this manager on every pass, so it is assigned before the coroutine
        // starts.
        _buildingManager = Character.Instance.BuildingManager;
        StartCoroutine(CheckBuildingStates());
    }

    /// <summary>
    /// Picks the localized toast text. Produced is expected only from a WellnessCenter, whose
    /// occupant's name fills the message; any other building in that state throws. States other
    /// than the three toast states return an empty string.
    /// </summary>
    private string GetBuildingToast(IBuilding building, BuildingState state)
    {
        switch (state)
        {
            case BuildingState.Produced:
                {
                    WellnessCenter wc = building as WellnessCenter;
                    if(wc != null)
                    {
                        return string.Format(LanguageManager.Get("WellnessCompleteToast"), wc.slot.GetOccupant().Name());
                    }

                    throw new Exception(string.Format("Building {0} could not be cast to a WellnessCenter despite being in a BuildingState of Produced", building.Symbol()));
                }

            case BuildingState.Upgraded:
                return string.Format(LanguageManager.Get("BuildingUpgradedToast"), building.Desc().name);
            case BuildingState.Built:
                return string.Format(LanguageManager.Get("BuildingBuiltToast"), building.Desc().name);

            default:
                return string.Empty;
        }
    }

    private IEnumerator CheckBuildingStates()
    {
        yield return new UnityEngine.WaitForSeconds(5f);
        int buildingId = -1;
        while (true)
        {
            for (int i = 0; i < _buildingManager.Buildings.Count; ++i)
            {
                IBuilding building = _buildingManager.Buildings[i];
                buildingId = building.Id();
                BuildingState newState = building.GetBuildingState();

                // A new id is cached with its current state, so the check below sees no change.
                // For example, building 7 first seen as Built stores Built and queues nothing; if
                // it shows Upgraded a second later, a toast is queued.
                if (!_buildingStatesCache.ContainsKey(buildingId))
                {
                    _buildingStatesCache.Add(buildingId, newState);
                }

                if (newState != _buildingStatesCache[buildingId] && BuildingStatesToRaiseToastOn.Contains(newState))
                {
                    // Raise
                    _buildingStateUpdateInfos.Enqueue(new BuildingStateUpdateInfo
                    {
                        id = buildingId,
                        messageToast = this.GetBuildingToast(building, newState),
                        buildingManager = _buildingManager
                    });
                }
                // Stored on every pass, so a state is reported once per change rather than every
                // second it persists.
                _buildingStatesCache[buildingId] = newState;
            }

            // Toasts are raised only after the whole scan, in the order the buildings were
            // visited.
            while (_buildingStateUpdateInfos.Count > 0)
            {
                BuildingStateUpdateInfo localBuildingInfo = _buildingStateUpdateInfos.Dequeue();
                Core.Utility.GameEvents.GameEventManager.Raise(
                    new NotificationGameEvent(
                        localBuildingInfo.messageToast,
                        localBuildingInfo.GetClickHandler()
                        )
                    );
            }
            yield return new UnityEngine.WaitForSeconds(1f);
        }
    }
}
