/*
 * Drives one raiding party's squad on the map: a leader transform walks an A* path toward the tile
 * named by the front queued command, and the spawned survivors flock after it. Commands arrive
 * through AddCommand and are consumed in DoUpdate, which the manager calls each frame. DoUpdate
 * handles removal and guard commands, advances the leader through MoveControlPoint, refreshes
 * survivor mode, flocking and the squad ring, and then shooting. A destination in another region
 * is clipped to the current region's edge, so each path stays inside one region's nav data;
 * reaching the clipped end steps the leader one tile over and searches again. Cleanup returns
 * commands to their class pool and survivors to the hide pool when it exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public partial class MapSquadController : MonoBehaviour
{
    /// <summary>
    /// Id of the raiding party this squad shows; the manager finds squads by it and drops it from
    /// its on-map id set on removal.
    /// </summary>
    [NonSerialized]
    public int raidingParyID;

    /// <summary>
    /// World-space center of the tile the current move command ends on; the squad ring also turns
    /// to face it.
    /// </summary>
    [NonSerialized]
    public Vector3 finalDestination;
    public Transform squadRing;

    /// <summary>
    /// Target of the current path search: finalDestination itself, or a point just inside the
    /// current region's edge when the destination lies in another region.
    /// </summary>
    [NonSerialized]
    public Vector3 localDestination;

    /// <summary>
    /// Region of the leader's tile when the last path was planned; the manager removes the squad
    /// when this region is hidden, and zombie scanning reads this region's block.
    /// </summary>
    [NonSerialized]
    public RegionVector curRegion;

    /// <summary>
    /// Makes Init draw followers from zombieMembers instead of squadMembers.
    /// </summary>
    public bool spawnWalkers;
    /// <summary>
    /// When set, DoUpdate skips flocking and the squad ring; commands and shooting still run.
    /// </summary>
    public bool stationary;

    /// <summary>
    /// Shared by every squad: speed and arriveDistance drive the leader in MoveControlPoint, and
    /// neighborDist also scales spawn offsets in Init.
    /// </summary>
    public static float speed = 2.5f;
    public static float arriveDistance = 1.5f;
    public static float velocityVariation = 0.35f;
    public static float rotationCoeff = 12.0f;
    public static float neighborDist = 2.5f;
    public static float localAvoidance = 0.35f;

    private VirtualizeScene scene;
    private MapNavData curNavData = null;
    /// <summary>
    /// Reused path finder; each search refills finalPath in place.
    /// </summary>
    private PathFinderFast finder = new PathFinderFast(64);
    private List<Vector3> finalPath = new List<Vector3>(128);
    private WorldTile finalDestinationWT;
    /// <summary>
    /// Index of the next path point to walk toward. Points are consumed from the end of finalPath
    /// down to index 0, and a value below zero means the path is used up.
    /// </summary>
    private int curPathIndex = 0;

    /// <summary>
    /// Seconds between zombie scans in BattleZombies.
    /// </summary>
    private const float battleAmortizeTime = 5.0f;

    [NonSerialized]
    public List<SurvivorAgent> survivors = new List<SurvivorAgent>(6);
    /// <summary>
    /// Pending commands; only the front one is acted on, and each is returned to ClassPool when
    /// dequeued.
    /// </summary>
    private Queue<MapSquadManager.Command> commands = new Queue<MapSquadManager.Command>(4);

    /// <summary>
    /// Hash-cell radius searched around the leader; 1 scans a 3 by 3 block of cells.
    /// </summary>
    public int shotRadius = 1;

    public Transform _transform;
    private float battleAmortizeTimer;

    /// <summary>
    /// Endpoints of the server's travel segment, used by GetCatchupModifier to estimate where the
    /// squad should be by now.
    /// </summary>
    private WorldTile sourceTile;
    private WorldTile targetTile;

    public SurvivorAgent.Mode mode;

    /// <summary>
    /// Starts at an invalid mode value so the first UpdateMode call always pushes a mode to the
    /// survivors.
    /// </summary>
    public SurvivorAgent.Mode lastMode = (SurvivorAgent.Mode)(-1);

    private float shootTimeout = 1.0f;
    /// <summary>
    /// Time accumulated while walking a path; the catch-up modifier is recomputed once this exceeds
    /// one second.
    /// </summary>
    private float updateSpeedModCounter = 0.0f;

    [NonSerialized]
    public float cachedSpeedMod = 1.0f;

    void Awake()
    {
        _transform = transform;
        // A random first delay of 0.5 to 5 seconds spreads the squads' first zombie scans over
        // different frames.
        battleAmortizeTimer = UnityEngine.Random.Range(0.5f, battleAmortizeTime);
    }

    public void AddCommand(MapSquadManager.Command command)
    {
        commands.Enqueue(command);
    }

    public void Cleanup()
    {
        // Drain queued commands back into their pool before this controller object is reused.
        while (commands.Count > 0)
        {
            ClassPool<MapSquadManager.Command>.Recycle(commands.Dequeue());
        }

        for (int i = 0; i < survivors.Count; i++)
        {
            SurvivorAgent survivor = survivors[i];
            survivor.Cleanup();

            // Survivors can be stuck in another state if squad
            // is destroyed suddenly. This guy's job is done.
            if (SingletonMonoBehaviour<HidePool, CreateOnRequest>.exists)
            {
                SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Recycle(survivor.gameObject);
            }
        }
        // Cleared so a recycled controller starts empty; Init logs an error if it is not.
        survivors.Clear();

        if (tvo != null && tvo.worldObject != null && tvo.worldObject.controller != null)
        {
            List<SurvivorAgent> vsurvivors = tvo.worldObject.controller.survivors;
            for (int i = 0; i < vsurvivors.Count; i++)
            {
                if (vsurvivors[i].IsDead())
                {
                    vsurvivors[i].Resurect();
                }
            }
        }

        // Reset so the next use of this pooled controller starts at normal speed.
        cachedSpeedMod = 1.0f;
    }

    /// <summary>
    /// Places the leader at the center of the given tile and spawns followers from the hide pool.
    /// With assignedPositions, one follower is spawned per transform and takes its pose, overriding
    /// followerCount. Otherwise each follower sits at a random offset of 1.25 to 2.5 units along +x
    /// and along +z (0.5 to 1.0 times neighborDist) and faces away from the leader.
    /// </summary>
    public void Init(WorldTile currentPosition, int followerCount, int id, Transform[] assignedPositions = null)
    {
        raidingParyID = id;

        Vector3 position = currentPosition.ToWorldPositionCentered();
        _transform.position = position;

        if (assignedPositions != null)
        {
            followerCount = assignedPositions.Length;
        }

        curRegion = currentPosition.ToRegionVector();
        SurvivorAgent[] memberPool = spawnWalkers ?
            MapSquadManager.instance.zombieMembers : MapSquadManager.instance.squadMembers;

        if (survivors.Count > 0)
        {
            Debug.LogError("Initializing squad controller and followers array is not empty. Make sure prefab guts don't point at another prefabs guts");
            survivors.Clear();
        }

        for (int i = 0; i < followerCount; i++)
        {
            SurvivorAgent prefab = memberPool[UnityEngine.Random.Range(0, memberPool.Length)];

            if (prefab == null)
            {
                Debug.LogError("Null reference in member prefab list");
                // A null prefab is skipped, so the squad ends up with fewer followers than
                // requested.
                continue;
            }

            SurvivorAgent survivor = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn(prefab.gameObject).GetComponent<SurvivorAgent>();
            survivors.Add(survivor);
            // Roughly a quarter of followers get standInCombat.
            survivor.standInCombat = UnityEngine.Random.Range(0.0f, 1.0f) > 0.75f;
            survivor.noiseOffset = UnityEngine.Random.Range(0f, 1f);
            survivor.animator.Play(survivor.animCfg.standing_idle);

            if (assignedPositions != null)
            {
                survivor._transform.position = assignedPositions[i].position;
                survivor._transform.rotation = assignedPositions[i].rotation;
            }
            else
            {
                float rand1 = UnityEngine.Random.Range(0.5f, 1.0f);
                float rand2 = UnityEngine.Random.Range(0.5f, 1.0f);
                Vector3 randPlacement = position + new Vector3(rand1 * neighborDist, 0f, rand2 * neighborDist);
                survivor._transform.position = randPlacement;
                survivor._transform.localRotation = Quaternion.LookRotation((randPlacement - position).normalized);
            }
        }

        // Nav data comes from the loaded region; it is null, with an error logged, when that
        // region is not loaded.
        curNavData = GetCurrentNavData(position);
    }

    MapNavData GetCurrentNavData(Vector3 position)
    {
        return GetCurrentNavData(new WorldTile(position));
    }

    MapNavData GetCurrentNavData(WorldTile currentPosition)
    {
        // If we're on a region area, there should have already been a region loaded.
        VirtualizeScene.Region loaded = VirtualizeScene.instance.GetLoadedRegion(currentPosition.ToRegionVector());
        // A region counts as loaded only when it exists and has a stream.
        if (loaded == null || loaded.stream == null)
        {
            Debug.LogError("Initializing march, but region is not loaded!");
            return null;
        }

        return loaded.navData;
    }

    /// <summary>
    /// Compares the leader's position with where it should be on the server's schedule. The
    /// expected tile is a straight lerp from sourceTile to targetTile by the front command's
    /// completed fraction, truncated to whole tiles. Within 24 units it returns 1. If the leader is
    /// already closer to targetTile than the expected tile, it returns 0 to hold it still.
    /// Otherwise speed rises linearly: 36 units behind gives 1 + 12/24 × 1.5 = 1.75, and 48 units
    /// gives 2.5.
    /// </summary>
    private float GetCatchupModifier()
    {
        if (commands.Count == 0)
        {
            return 1.0f;
        }

        MapSquadManager.Command cmd = commands.Peek();
        Timestamp.Duration timeElapsed = new Timestamp.Duration(cmd.startTime, cmd.endTime);
        float percentTravelTimeComplete = timeElapsed.PercentComplete;

        WorldTile lerpedPosition = new WorldTile();
        lerpedPosition = sourceTile;
        lerpedPosition.x = (int)Mathf.Lerp((float)lerpedPosition.x, (float)targetTile.x, percentTravelTimeComplete);
        lerpedPosition.y = (int)Mathf.Lerp((float)lerpedPosition.y, (float)targetTile.y, percentTravelTimeComplete);
        Vector3 expectedPosition = lerpedPosition.ToWorldPositionCentered();
        float distance = Vector3.Distance(expectedPosition, _transform.position);
        float distanceBegin = 24.0f;

        if (distance < distanceBegin)
        {
            return 1.0f;
        }

        // Past it?
        if (WorldTile.Distance(lerpedPosition, targetTile) > WorldTile.Distance(new WorldTile(_transform.position), targetTile))
        {
            return 0f;
        }

        // Force Catch up.
        return 1.0f + (distance - distanceBegin) / distanceBegin * 1.5f;
    }

    /// <summary>
    /// Records the command's endpoints and plans a path from the leader's current tile. The region
    /// and nav data are refreshed first; if the new region has no loaded nav data, the previous nav
    /// data is kept.
    /// </summary>
    private void SetTargetLocation(WorldTile endPos, Timestamp start, Timestamp end, WorldTile source, WorldTile dest)
    {
        sourceTile = source;
        targetTile = dest;
        finalDestinationWT = endPos;
        finalDestination = endPos.ToWorldPositionCentered();

        WorldTile wt = new WorldTile(_transform.position);
        // curRegion follows the leader's actual tile, so hiding and zombie scans use the region it
        // now stands in.
        curRegion = wt.ToRegionVector();
        MapNavData navData = GetCurrentNavData(wt);
        if (navData != null)
            curNavData = navData;
        Vector3 position = wt.ToWorldPositionCentered();

        RegionVector destinationRegion = endPos.ToRegionVector();
        if (curRegion != destinationRegion)
        {
            Vector3 dirVector = (finalDestination - position).normalized;
            Vector3 regPos = curRegion.ToWorldPosition();
            Vector3 regMax = regPos + new Vector3(160.0f, 0f, 160f);

            // Clamp destination to cast a ray towards it in our current region
            Ray r = new Ray(position, dirVector);

            // Planes sit at the region's minimum and maximum x and z, and regions here span 160
            // units. The nearest forward hit of the ray on any of them is where the ray leaves the
            // region. Planes parallel to the ray report no hit, so only the crossing planes count.
            Plane topEdge = new Plane(new Vector3(0f, 0f, 1f), regPos);
            Plane bottomEdge = new Plane(new Vector3(0f, 0f, 1f), regMax);
            Plane leftEdge = new Plane(new Vector3(1f, 0f, 0f), regMax);
            Plane rightEdge = new Plane(new Vector3(1f, 0f, 0f), regPos);

            float raycastMax = float.MaxValue;
            float distanceOnRay;
            if (topEdge.Raycast(r, out distanceOnRay))
            {
                raycastMax = distanceOnRay;
            }
            if (bottomEdge.Raycast(r, out distanceOnRay))
            {
                raycastMax = Mathf.Min(distanceOnRay, raycastMax);
            }
            if (leftEdge.Raycast(r, out distanceOnRay))
            {
                raycastMax = Mathf.Min(distanceOnRay, raycastMax);
            }
            if (rightEdge.Raycast(r, out distanceOnRay))
            {
                raycastMax = Mathf.Min(distanceOnRay, raycastMax);
            }

            // Pull up just under the "max" value so we are always within one region and dont get a rounded up integer into the next region
            float sanenessValue = 0.99375f;
            // For example, a leader at x = 10 in a region spanning x 0 to 160 and heading along +x
            // hits the far plane 150 units out, and the point lands at x = 10 + 149.06 = 159.06.
            Vector3 destinationCurrentRegionSpace = r.GetPoint(raycastMax * sanenessValue);
            localDestination = destinationCurrentRegionSpace;
        }
        else
        {
            localDestination = finalDestination;
        }

        // Always calculate a path, even if its size 0.
        ComputeAStar();
    }

    void UpdateMode()
    {
        // If we have a final path, we are in Marching mode, else Forest Mode
        SurvivorAgent.Mode marchMode = finalPath.Count > 0 ? SurvivorAgent.Mode.MARCHING : SurvivorAgent.Mode.FOREST;
        // Survivor modes are rewritten only when the mode changes, not every frame.
        if (marchMode != lastMode)
        {
            lastMode = marchMode;
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].mode = marchMode;
            }
        }
    }

    public void DoUpdate()
    {
        if (commands.Count > 0)
        {
            MapSquadManager.Command cmd = commands.Peek();
            if (cmd.action == MapSquadManager.Command.Action.RemoveFromMap)
            {
                // The squad is removed and recycled here, so nothing else runs on it this frame.
                PopCommand();
                MapSquadManager.instance.RemoveSquad(this);
                return;
            }
            // Always pop guard commands off the queue, in case a stale animation is sitting there, move
            if (cmd.action == MapSquadManager.Command.Action.Guard)
            {
                PopCommand();
            }

            MoveControlPoint();
        }

        UpdateMode();

        if (!stationary)
        {
            Follow();
            UpdateSquadRing();
        }

        ShootStuff();

        for (int i = 0; i < survivors.Count; i++)
        {
            // Only survivors whose renderer is visible are polled.
            if (survivors[i].rend.isVisible)
                survivors[i].Poll();
        }
    }

    /// <summary>
    /// True when every survivor is dead, which includes a squad with no survivors.
    /// </summary>
    public bool isDead()
    {
        for (int i = 0; i < survivors.Count; i++)
        {
            SurvivorAgent s = survivors[i];
            if (!s.IsDead())
            {
                return false;
            }
        }
        return true;
    }

    void PopCommand()
    {
        ClassPool<MapSquadManager.Command>.Recycle(commands.Dequeue());
    }

    /// <summary>
    /// Every battleAmortizeTime seconds, scans the wanderer spatial hash of the current region's
    /// active block in the cells around the leader. Each cell's chain is walked until a valid
    /// target is shot. Nothing happens when the region has no active block.
    /// </summary>
    void BattleZombies()
    {
        battleAmortizeTimer -= Time.deltaTime;

        if (battleAmortizeTimer <= 0.0f)
        {
            battleAmortizeTimer = battleAmortizeTime;

            Wanderer.BlockData bd = Wanderer.instance.GetActiveBlock(curRegion);
            if (bd == null) { return; }

            for (int ox = -shotRadius; ox <= shotRadius; ox++)
            {
                for (int oz = -shotRadius; oz <= shotRadius; oz++)
                {
                    SpacialHash.IntrusiveNode node = bd.hash.GetOrNull(_transform.position, new IntVector3(ox, 0, oz));
                    while (node != null)
                    {
                        WandererAgent agent = node.owner as WandererAgent;

                        if (agent.IsValidTarget())
                        {
                            Shoot(agent);
                            // Only excepting up to one Zombie per pass through here
                            // It doesn't look like the original behaviour exepcts more than one Zombie per group
                            // Befind the VERY zoomed out scene
                            node = null;
                        }
                        else
                        {
                            node = node.next;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks what to fight from the front command. There is no fighting while moving or about to be
    /// removed, and FightWin or FightLose runs BattleBases. Zombies are fought otherwise, including
    /// when the queue is empty or holds a Guard.
    /// </summary>
    void ShootStuff()
    {
        MapSquadManager.Command cmd = null;
        if (commands.Count > 0)
        {
            cmd = commands.Peek();
            if (cmd.action == MapSquadManager.Command.Action.MoveTo || cmd.action == MapSquadManager.Command.Action.RemoveFromMap)
            {
                return;
            }

            if (cmd.action == MapSquadManager.Command.Action.FightLose || cmd.action == MapSquadManager.Command.Action.FightWin)
            {
                BattleBases();
                return;
            }
        }

        BattleZombies();
    }

    /// <summary>
    /// Moves the ring to the average survivor position and turns it toward finalDestination, with
    /// its x rotation fixed at 90 degrees.
    /// </summary>
    private void UpdateSquadRing()
    {
        if (squadRing == null) { return; }

        Vector3 avgPoint = Vector3.zero;
        for (int i = 0; i < survivors.Count; i++)
        {
            avgPoint += survivors[i]._transform.position;
        }

        avgPoint /= (float)survivors.Count;
        squadRing.position = avgPoint;

        Vector3 final = finalDestination - avgPoint;
        // LookRotation needs a nonzero direction, so the rotation is left alone when the ring
        // already sits on finalDestination.
        if (final != Vector3.zero)
        {
            Quaternion rot = Quaternion.LookRotation(finalDestination - avgPoint);
            Vector3 angles = rot.eulerAngles;
            angles.x = 90;
            squadRing.rotation = Quaternion.Euler(angles);
        }
    }

    /// <summary>
    /// Advances the leader along the path while a MoveTo command is at the front of the queue,
    /// planning a path first when none exists. Each frame the leader moves speed × deltaTime ×
    /// cachedSpeedMod toward the current point, for example 2.5 × 0.02 × 1 = 0.05 units at 50
    /// frames per second. The next point is taken once the leader is within arriveDistance.
    /// </summary>
    void MoveControlPoint()
    {
        if (commands.Count == 0)
        {
            return;
        }

        MapSquadManager.Command cmd = commands.Peek();
        if (cmd.action != MapSquadManager.Command.Action.MoveTo)
        {
            return;
        }

        Vector3 position = _transform.position;
        if (finalPath.Count == 0)
        {
            SetTargetLocation(cmd.targetLocation,
                              cmd.startTime, cmd.endTime,
                              new WorldTile(position), cmd.targetLocation);
        }

        if (finalPath.Count > 0)
        {

            updateSpeedModCounter += Time.deltaTime;
            if (updateSpeedModCounter > 1.0f)
            {
                cachedSpeedMod = GetCatchupModifier();
            }
        }

        if (curPathIndex < finalPath.Count && curPathIndex >= 0)
        {
            Vector3 target = finalPath[curPathIndex];
            Vector3 movementThisFrame = (target - position).normalized;
            movementThisFrame *= speed * Time.deltaTime * cachedSpeedMod;
            position += movementThisFrame;
            _transform.position = position;

            float distance = Vector3.Distance(position, target);
            if (distance < arriveDistance)
            {
                curPathIndex--;
            }
        }
        else if (curPathIndex < 0 && finalPath.Count > 0)
        {
            WorldTile nextPosition = new WorldTile(position);
            if (nextPosition != finalDestinationWT)
            {
                Vector3 dirVector = (finalDestination - position).normalized;
                if (dirVector.x > 0)
                {
                    nextPosition.x++;
                }
                else if (dirVector.x < 0)
                {
                    nextPosition.x--;
                }

                if (dirVector.z > 0)
                {
                    nextPosition.y++;
                }
                else if (dirVector.z < 0)
                {
                    nextPosition.y--;
                }

                _transform.position = nextPosition.ToWorldPositionCentered();

                SetTargetLocation(finalDestinationWT, cmd.startTime, cmd.endTime, sourceTile, targetTile);
            }
            else
            {
                finalPath.Clear();
                PopCommand();
            }
        }
    }

    void OnDrawGizmos()
    {
        // Marks the leader position in the editor.
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }

    /// <summary>
    /// Each survivor flocks around the leader position using this squad's current nav data.
    /// </summary>
    void Follow()
    {
        Vector3 leaderPosition = _transform.position;
        for (int i = 0; i < survivors.Count; i++)
        {
            SurvivorAgent survivor = survivors[i];
            survivor.Flock(leaderPosition, this, curNavData);
        }
    }

    /// <summary> 
    /// Calculate A* pathfinding to final position. Store result in array. 
    /// </summary> 
    private bool ComputeAStar()
    {
        NavVector position = curNavData.GetNavVector(_transform.position);
        NavVector destination = curNavData.GetNavVector(localDestination);
        NavVector start = position;
        NavVector end = destination;

        // On success the index starts at the last path point, which MoveControlPoint walks first.
        bool found = finder.FindPath(curNavData, ref start, ref end, finalPath, curRegion);
        if (found)
        {
            curPathIndex = finalPath.Count - 1;
        }
        else
        {
            Debug.LogError("Could not find path! are path weights set too far apart?");
        }

        return found;
    }

    /// <summary>
    /// Debug lines between consecutive path points, for viewing the planned route.
    /// </summary>
    void DrawAStar()
    {
        for (int i = 1; i < finalPath.Count; i++)
        {
            Vector3 point = finalPath[i];
            Vector3 lastPoint = finalPath[i - 1];
            Debug.DrawLine(point, lastPoint, Color.cyan);
        }
    }

    /// <summary>
    /// One random survivor is picked; if it cannot shoot now, no shot is taken and the target is
    /// not marked.
    /// </summary>
    public void Shoot(WandererAgent agent)
    {
        if (survivors != null && survivors.Count > 0)
        {
            SurvivorAgent srv = survivors[UnityEngine.Random.Range(0, survivors.Count)];
            if (srv.CanShoot())
            {
                agent.SetTargeted();
                srv.Shoot(agent);
            }
        }
    }
}
