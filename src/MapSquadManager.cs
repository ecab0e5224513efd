/*
 * Keeps the map's squad controllers in step with raiding-party data by listening to the raiding
 * party manager for updates and unloads, and to the scene for region visibility changes. A party
 * in a visible, loaded region gets a pooled controller, and each party update becomes a short
 * queue of commands on that controller through ProcessMessage. Squads are tracked both in a list,
 * which Update drives each frame, and in a set of party ids used for quick presence checks;
 * RemoveSquad keeps the two in step. Hidden regions drop their squads, and newly visible ones
 * re-check every known party.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ServerData.Map.RaidingParties;

public partial class MapSquadManager : MonoBehaviour
{
    /// <summary>
    /// Pooled instruction queued on a controller, which returns it to ClassPool once it is
    /// dequeued.
    /// </summary>
    public class Command : ClassPool<Command>
    {
        public enum Action
        {
            MoveTo,
            Guard,
            FightWin,
            FightLose,
            RemoveFromMap
        }

        /// <summary>
        /// targetLocation is the tile a MoveTo ends on, and startTime and endTime bound the
        /// server's travel window that catch-up speed follows. Fight, guard and removal commands
        /// leave the times unset.
        /// </summary>
        public WorldTile targetLocation;
        public Vector3 worldTargetLocation;
        public WorldTile canBeAttackedBy;
        public Action action;
        public Timestamp startTime;
        public Timestamp endTime;
    }

    /// <summary>
    /// Set in Awake; controllers call back through it for member prefab lists and for removal.
    /// </summary>
    public static MapSquadManager instance
    {
        get;
        private set;
    }

    [Validation.Required("Scene not assigned to the MapSquadManager", exclusive = true)]
    public VirtualizeScene scene;
    public MapSquadController controllerPrefab;
    /// <summary>
    /// Prefab lists that controllers pick followers from at random; zombieMembers serves
    /// controllers with spawnWalkers set.
    /// </summary>
    public SurvivorAgent[] squadMembers;
    public SurvivorAgent[] zombieMembers;

    ServerData.Map.RaidingParties.RaidingPartyManager raidingPartyManager;
    /// <summary>
    /// The list drives updates and the id set answers presence checks; both must change together.
    /// </summary>
    List<MapSquadController> squads = new List<MapSquadController>(128);
    HashSet<int> raidingPartiesOnMap = new HashSet<int>();

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        HidePool poss = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance;
        for (int i = 0; i < squadMembers.Length; i++)
        {
            // Preallocates 80 pooled instances of each squad member prefab; zombie members are not
            // preallocated here.
            poss.Preallocate(squadMembers[i].gameObject, 80);
        }
    }

    void OnEnable()
    {
        raidingPartyManager = SingletonMonoBehaviour<ServerData.Map.RaidingParties.RaidingPartyManager, DontCreateOnRequest>.instance;
        // Each subscription made here is undone in OnDisable.
        scene.OnCellVisibilityChange += OnCellVisibilityChange;
        raidingPartyManager.RaidingPartyUpdated += OnRaidingPartyUpdated;
        raidingPartyManager.RaidingPartyUnloaded += OnRaidingPartyDestroyed;
    }

    void OnDisable()
    {
        scene.OnCellVisibilityChange -= OnCellVisibilityChange;
        raidingPartyManager.RaidingPartyUpdated -= OnRaidingPartyUpdated;
        raidingPartyManager.RaidingPartyUnloaded -= OnRaidingPartyDestroyed;
    }

    /// <summary>
    /// The id set answers absence quickly, and a present id is then found by scanning the list.
    /// </summary>
    MapSquadController FindSquad(int id)
    {
        if (!raidingPartiesOnMap.Contains(id))
        {
            return null;
        }

        for (int i = 0; i < squads.Count; i++)
        {
            MapSquadController msq = squads[i];
            if (msq.raidingParyID == id)
            {
                return msq;
            }
        }
        return null;
    }

    /// <summary>
    /// Turns the party's animation hint into commands appended to the squad's queue, in the order
    /// the controller carries them out: a fight, then a move or guard, then RemoveFromMap where the
    /// party leaves the map. Move commands copy the party's state start and end times so the
    /// controller can pace itself. An unknown hint only logs an error.
    /// </summary>
    void ProcessMessage(MapSquadController msq, RaidingPartyData rpd)
    {
        switch (rpd.AnimationHint)
        {
            case RaidingPartyPublic.AnimationHint.moving_with_attack:
                Command cmd = ClassPool<Command>.Spawn();

                WorldTile sourceTile = rpd.SourceTile;
                WorldTile targetTile = rpd.TargetTile;
                // The tiles are passed by ref, and the target as it stands afterwards becomes the
                // move destination.
                GetMapPosition(ref sourceTile, ref targetTile, rpd, 0.5f);

                cmd.targetLocation = targetTile;
                cmd.action = Command.Action.MoveTo;
                cmd.canBeAttackedBy = rpd.TargetTile;
                cmd.startTime = rpd.StateStartTime;
                cmd.endTime = rpd.StateEndTime;
                msq.AddCommand(cmd);
                break;
            case RaidingPartyPublic.AnimationHint.moving_with_reinforce:
                Command moveReinforce = ClassPool<Command>.Spawn();
                moveReinforce.action = Command.Action.MoveTo;
                moveReinforce.canBeAttackedBy = WorldTile.zero;
                moveReinforce.startTime = rpd.StateStartTime;
                moveReinforce.endTime = rpd.StateEndTime;
                // An inbound reinforcing party walks back to its source tile, and an outbound one
                // walks to its target.
                if (rpd.IsInbound)
                {
                    moveReinforce.targetLocation = rpd.SourceTile;
                }
                else
                {
                    moveReinforce.targetLocation = rpd.TargetTile;
                }
                msq.AddCommand(moveReinforce);

                Command removeFromMap1 = ClassPool<Command>.Spawn();
                removeFromMap1.action = Command.Action.RemoveFromMap;
                removeFromMap1.canBeAttackedBy = WorldTile.zero;
                removeFromMap1.targetLocation = WorldTile.zero;
                msq.AddCommand(removeFromMap1);
                break;
            case RaidingPartyPublic.AnimationHint.failed_battle_then_move_with_reinforce:
                Command failedBattle = ClassPool<Command>.Spawn();
                failedBattle.action = Command.Action.FightLose;
                failedBattle.canBeAttackedBy = rpd.TargetTile;
                failedBattle.targetLocation = rpd.TargetTile;
                msq.AddCommand(failedBattle);

                Command removeFromMap2 = ClassPool<Command>.Spawn();
                removeFromMap2.action = Command.Action.RemoveFromMap;
                removeFromMap2.canBeAttackedBy = WorldTile.zero;
                removeFromMap2.targetLocation = WorldTile.zero;
                msq.AddCommand(removeFromMap2);
                break;
            case RaidingPartyPublic.AnimationHint.no_battle_then_guard:
                Command guard = ClassPool<Command>.Spawn();
                guard.action = Command.Action.Guard;
                guard.canBeAttackedBy = WorldTile.zero;
                guard.targetLocation = WorldTile.zero;
                msq.AddCommand(guard);
                break;
            case RaidingPartyPublic.AnimationHint.no_battle_then_vanish:
                Command removeFromMap3 = ClassPool<Command>.Spawn();
                removeFromMap3.action = Command.Action.RemoveFromMap;
                removeFromMap3.canBeAttackedBy = WorldTile.zero;
                removeFromMap3.targetLocation = WorldTile.zero;
                msq.AddCommand(removeFromMap3);
                break;
            case RaidingPartyPublic.AnimationHint.successful_battle_then_guard:
                Command battleThenWin = ClassPool<Command>.Spawn();
                battleThenWin.action = Command.Action.FightWin;
                battleThenWin.canBeAttackedBy = rpd.TargetTile;
                battleThenWin.targetLocation = rpd.TargetTile;
                msq.AddCommand(battleThenWin);

                Command guardAfterWin = ClassPool<Command>.Spawn();
                guardAfterWin.action = Command.Action.Guard;
                guardAfterWin.canBeAttackedBy = WorldTile.zero;
                guardAfterWin.canBeAttackedBy = WorldTile.zero;
                msq.AddCommand(guardAfterWin);
                break;

            case RaidingPartyPublic.AnimationHint.successful_battle_then_move_with_reinforce:
                Command battleThenWin1 = ClassPool<Command>.Spawn();
                battleThenWin1.action = Command.Action.FightWin;
                battleThenWin1.canBeAttackedBy = rpd.TargetTile;
                battleThenWin1.targetLocation = rpd.TargetTile;
                msq.AddCommand(battleThenWin1);

                Command moveAfterWin = ClassPool<Command>.Spawn();
                moveAfterWin.action = Command.Action.MoveTo;
                moveAfterWin.canBeAttackedBy = WorldTile.zero;
                moveAfterWin.targetLocation = rpd.SourceTile;
                moveAfterWin.startTime = rpd.StateStartTime;
                moveAfterWin.endTime = rpd.StateEndTime;
                msq.AddCommand(moveAfterWin);

                Command removeFromMap4 = ClassPool<Command>.Spawn();
                removeFromMap4.action = Command.Action.RemoveFromMap;
                removeFromMap4.canBeAttackedBy = WorldTile.zero;
                removeFromMap4.targetLocation = WorldTile.zero;
                msq.AddCommand(removeFromMap4);
                break;
            case RaidingPartyPublic.AnimationHint.successful_battle_then_vanish:
                Command battleThenWin2 = ClassPool<Command>.Spawn();
                battleThenWin2.action = Command.Action.FightWin;
                battleThenWin2.canBeAttackedBy = rpd.TargetTile;
                battleThenWin2.targetLocation = rpd.TargetTile;
                msq.AddCommand(battleThenWin2);

                Command removeFromMap5 = ClassPool<Command>.Spawn();
                removeFromMap5.action = Command.Action.RemoveFromMap;
                removeFromMap5.canBeAttackedBy = WorldTile.zero;
                removeFromMap5.targetLocation = WorldTile.zero;
                msq.AddCommand(removeFromMap5);
                break;
            default:
                Debug.LogError("Unhandled Animation Hint");
                break;
        }
    }

    /// <summary>
    /// Returns null without creating anything for vanish hints or parties with no survivors. A
    /// party already on the map only has the update applied to its existing squad.
    /// </summary>
    MapSquadController CreateSquad(RaidingPartyData rpd)
    {
        if (rpd.AnimationHint == RaidingPartyPublic.AnimationHint.no_battle_then_vanish ||
            rpd.AnimationHint == RaidingPartyPublic.AnimationHint.successful_battle_then_vanish ||
             rpd.SurvivorCount == 0)
        {
            return null;
        }

        if (raidingPartiesOnMap.Contains(rpd.Id))
        {
            MapSquadController existingSquad = FindSquad(rpd.Id);
            ProcessMessage(existingSquad, rpd);
            return existingSquad;
        }

        WorldTile sourceTile = rpd.SourceTile;
        WorldTile targetTile = rpd.TargetTile;

        // Inbound parties travel from target to source, so the endpoints are swapped before the
        // map position is computed.
        if (rpd.IsInbound)
        {
            sourceTile = rpd.TargetTile;
            targetTile = rpd.SourceTile;
        }

        Vector3 mapPosition = GetMapPosition(ref sourceTile, ref targetTile, rpd, 0.5f);
        WorldTile loc = new WorldTile(mapPosition);
        RegionVector region = loc.ToRegionVector();
        // A squad is spawned only in a visible region whose stream is loaded, since the controller
        // reads that region's nav data in Init.
        if (scene.InVisibleBounds(loc.ToRegionVector()))
        {
            VirtualizeScene.Region loaded = scene.GetLoadedRegion(region);
            if (loaded == null || loaded.stream == null)
            {
                return null;
            }

            MapSquadController squad = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn(controllerPrefab.gameObject).GetComponent<MapSquadController>();
            squad.Init(loc, rpd.SurvivorCount, rpd.Id);
            // Registered in both the list and the id set before the first commands are queued.
            squads.Add(squad);
            raidingPartiesOnMap.Add(rpd.Id);
            ProcessMessage(squad, rpd);

            return squad;
        }
        return null;
    }

    void RemoveSquad(RaidingPartyData rpd)
    {
        if (raidingPartiesOnMap.Contains(rpd.Id))
        {
            MapSquadController squadToDestroy = FindSquad(rpd.Id);
            if (squadToDestroy != null)
            {
                RemoveSquad(squadToDestroy);
            }
        }
    }

    /// <summary>
    /// Clears both tracking entries, then lets the controller return its commands and survivors to
    /// their pools before the controller object itself is recycled.
    /// </summary>
    public void RemoveSquad(MapSquadController squad)
    {
        squads.Remove(squad);
        raidingPartiesOnMap.Remove(squad.raidingParyID);
        squad.Cleanup();
        SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Recycle(squad.gameObject);
    }

    void OnCellVisibilityChange(VirtualizeScene.Region region)
    {
        if (!region.isVisible)
        {
            // Only remove squads in the region we are nulling out. 
            // Can't do this in the OnUpdate or squad will get removed when panning a large map (ranch view and super zoom in)
            for (int i = squads.Count - 1; i >= 0; i--)
            {
                // Walked from the end because RemoveSquad shrinks the list during the loop.
                MapSquadController squadController = squads[i];
                if (squadController.curRegion == region.loc)
                {
                    RemoveSquad(squadController);
                }
            }
        }
        else
        {
            // When something becomes visible, re-check our raiding parties. some might only be available on load,
            // This is because updates to raiding parties are never sent if the region using it is null
            // on the server, and we must support loading assets for until they move.
            List<RaidingPartyData> rd = raidingPartyManager.SerializedRaidingParties;
            // CreateSquad still checks visibility and loading, so parties outside visible regions
            // stay off the map.
            for (int i = 0; i < rd.Count; i++)
            {
                RaidingPartyData rpd = rd[i];
                if (!raidingPartiesOnMap.Contains(rpd.Id))
                {
                    CreateSquad(rpd);
                }
            }
        }
    }

    void OnRaidingPartyUpdated(RaidingPartyData rp)
    {
        // In the event we have an existing squad, update accordingly
        MapSquadController squadController = FindSquad(rp.Id);
        if (squadController != null)
        {
            ProcessMessage(squadController, rp);
        }
        else
        {
            // This may be newly created squad, or one which was dead and we are resurrecting
            CreateSquad(rp);
        }
    }

    /// <summary>
    /// Removes the party's squad if one is on the map; an id with no squad is ignored.
    /// </summary>
    void OnRaidingPartyDestroyed(RaidingPartyData rp)
    {
        RemoveSquad(rp);
    }

    /// <summary>
    /// Iterates backwards from the starting count because a squad's DoUpdate can remove that squad
    /// from the list through RemoveSquad.
    /// </summary>
    void Update()
    {
        int squadCount = squads.Count;
        for (int i = squadCount - 1; i >= 0; i--)
        {
            MapSquadController squadController = squads[i];
            squadController.DoUpdate();
        }
    }
}
