/*
 * Spawns and drives pooled bird flocks for each visible map region, with tuning read from a
 * FlockConfig asset. FlockManager listens for region visibility changes: it creates a
 * BirdBlockData when a region becomes visible and releases it when the region hides. Every frame
 * while the map camera is enabled, it polls each active block. A block moves its bird count toward
 * a target one bird per poll and periodically picks a new random flock position that makes visible
 * birds wander. It also plays occasional calls and then lets its landing spots catch and later
 * release birds. Blocks and landing spots come from class pools, and birds come from HidePool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Validation;

/// <summary>
/// Each region's nav data points at one of these assets through navData.flockConfig. BirdBlockData
/// reads all its spawning, call and landing settings from it.
/// </summary>
[CreateAssetMenu]
public class FlockConfig : ScriptableObject {

	//CONFIGURATION
	//animations used
	public string _soarAnimation = "soar";
	public string _flapAnimation = "flap";
	public string _idleAnimation = "idle";
	public float _minAnimationSpeed = 0.8f;
	public float _maxAnimationSpeed = 1.2f;

	[Tooltip("How often soar is initiated 1 = always 0 = never")]
	public float soarFrequency;
	[Tooltip("How often dive is initiated 1 = always 0 = never")]
	public float diveFrequency;
	[Tooltip("Avoid colliders below bird")]
	public bool birdAvoidDown;
	[Tooltip("Avoid colliders above bird")]
	public bool birdAvoidUp;

	[Header("Animation")]
	public FlockChild _childPrefab;
	[Header("Spawning")]
	public int numBirdsToSpawn = 90;

	[Tooltip("Spawns birds one per frame instead of all at once")]
	public bool spawnSlowly = true;

	public float spawnBoxWidth = 15.0f;
	public float spawnBoxHeight = 5.0f;
	public float spawnBoxDepth = 15.0f;

	public float minScale = 0.04f;
	public float maxScale = 0.07f;

    [Tooltip("How often to move the spawn position")]
    public float _randomPositionTimer = 0.5f;

    [Tooltip("If randomPositionTimer is bigger than zero the controller will be moved to a random position within this area")]
	public float spawnBoxAreaWidth = 65.0f;
	public float spawnBoxAreaHeight = 10.0f;
	public float spawnBoxAreaDepth = 65.0f;

	[Tooltip("Stops soaring after x seconds, use to avoid birds soaring for too long")]
	public float soarMaxTime;

	[Tooltip("Runs the random position function when a child reaches the controller")]
	public bool _childTriggerPos = true;

	[Tooltip("Forces all children to change waypoints when this changes position")]
	public bool _forceChildWaypoints = true;

	[Tooltip("Random delay added before forcing new waypoint")]
	public float _forcedRandomDelay = 4.0f;

	[Header("Sound")]
	public SoundFX scareSounds;
	public SoundFX callSounds;
	/// <summary>
	/// x and y are the minimum and maximum seconds between calls before CalcNextChirp scales them
	/// by how many birds are actually present.
	/// </summary>
	public Vector2 callFrequency;	

	[Header("Behavior")]
	public float minSpeed = 5.0f;
	public float maxSpeed = 10.0f;

	[Tooltip("When diving, how far do you go down?")]
	public float diveDepth = 7.0f;

	[Tooltip("Rotation tween damping, lower number = smooth/slow rotation (if this get stuck in a loop, increase this value)")]
	public float minDamping = 0.5f;
	public float maxDamping = 1f;
	[Tooltip("How close this can get to waypoint before creating a new waypoint (also fixes stuck in a loop)")]
	public float waypointDistance = 5.0f;
	[Tooltip("Birds will not rotate upwards as much when flapping")]
	public bool flatFly = true;
	[Tooltip("Birds will not rotate upwards as much when soaring")]
	public bool flatSoar = true;	
	[Tooltip("Avoid colliders left and right of bird")]
	public bool birdAvoidHorizontal = true;
	[Tooltip("How much a bird will react to avoid collision left and right")]
	public int birdAvoidHorizontalForce = 1000;
	[Tooltip("How much a bird will react to avoid collision down and up")]
	public int birdAvoidVerticalForce = 300;
	[Tooltip("Minimum distance to check for collision to avoid")]
	public float birdAvoidDistanceMin = 4.5f;
	[Tooltip("Maximum distance to check for collision to avoid")]
	public float birdAvoidDistanceMax = 5.0f;



	[Header("Landing Conditions")]

	[Tooltip("Should landing rotation be randomized")]
	public bool landingRandomRotation = true;
	[Tooltip("min/max delay between causing new landings")]
	public Vector2 landCatchDelay = new Vector2(2.0f, 4.0f);
	[Tooltip("min/max time to roost")]
	public Vector2 landedDismountDelay = new Vector2(10.0f, 15.0f);
	[Tooltip("min/max distance to grab birds")]
	public float landMaxDistance = 50.0f;
	public float landMinDistance = 5.0f;
	[Tooltip("max angle to grab a bird from (don't grab from directly above)")]
	public float landingMaxVerticalAngle = 55.0f;
	[Tooltip("only grab birds from above the landing spot")]
	public bool landOnlyFromAbove = true;

	[Header("Landing Animation")]
	[Tooltip("use soar animation in landing")]
	public bool landWithSoar = true;
	[Tooltip("speed modifier while landing")]
	public float landingSpeedModifier = 0.5f;
	[Tooltip("turning modifier while landing")]
	public float landingTurnSpeedModifier = 5.0f;
	[Tooltip("distance in which to begin final landing procedure")]
	public float landDistance = 8.0f;



}

public class FlockManager : MonoBehaviour 
{
	[Required(1, "missing virtualize scene", true, false)]
	public VirtualizeScene scene;

	[Required(1, "missing Map Camera", true, false)]
	public MapCamera mapCam;

	/// <summary>
	/// Set in Awake, with the last FlockManager to wake winning. BirdBlockData reads
	/// densityModifier through this field, so a manager must have woken before any block is
	/// initialised.
	/// </summary>
	public static FlockManager instance;

	private float lastTapTime;
	private float tapTimeout = 0.75f;

	[HideInInspector]
	public float densityModifier = 1f;

	/// <summary>
	/// Holds one entry per visible region. Each entry is the block's own poolNode, so adding and
	/// removing entries does not allocate new list nodes.
	/// </summary>
	private LinkedList<BirdBlockData> activeBlocks = new LinkedList<BirdBlockData>();

	//SET_UP
	private void Awake() 
	{
		instance = this;
		scene.OnCellVisibilityChange += OnCellVisibilityChange;
		ClassPool<BirdLandingSpot>.Preallocate(1500);
	}

	/// <summary>
	/// Performs a linear search by region location and returns the first match. Returns null when
	/// no visible region has that location.
	/// </summary>
	public BirdBlockData GetActiveBlock(RegionVector loc)
	{
		for(LinkedListNode<BirdBlockData> node = activeBlocks.First; node != null; node = node.Next)
		{
			BirdBlockData bd = node.Value;
			if(bd.loc == loc)
			{
				return bd;
			}
		}
		return null;
	}

	//PERFORMANCE MANAGER
	private void Start()
	{
		if(PerformanceManager.exists)
		{
			densityModifier = (int)PerformanceManager.currentLevel.ambientBirds / 100f;
		}
	}

	private void OnCellLoad (VirtualizeScene.Region region)
	{
		// Init runs before the block is linked. With spawnSlowly off, the full set of birds exists
		// by the time the block is first polled.
		BirdBlockData bd = ClassPool<BirdBlockData>.Spawn();
		bd.Init(region);
		activeBlocks.AddFirst(bd.poolNode);
	}

	private void OnCellUnload (VirtualizeScene.Region region)
	{
		// next is read before the current node can be unlinked, so removal does not break the
		// walk.
		LinkedListNode<BirdBlockData> next = activeBlocks.First;
		while(next != null)
		{
			LinkedListNode<BirdBlockData> current = next;
			next = next.Next;

			BirdBlockData bd = current.Value;

			if(bd.loc == region.loc)
			{
				// Birds and landing spots go back to their pools first. The node is then unlinked
				// before the block is recycled, because LinkedList refuses to add a node that
				// still belongs to another list when the pool reuses it. The loop stops at the
				// first block with a matching location.
				bd.Release();
				activeBlocks.Remove(bd.poolNode);
				bd.Recycle();
				break;
			}
		}
	}

	private void OnCellVisibilityChange (VirtualizeScene.Region region)
	{
		if(region.isVisible)
		{
			OnCellLoad(region);
		}
		else
		{
			OnCellUnload(region);
		}
	}

	//FRAMEWORK
	private void Update () 
	{
		//don't poll on the title screen
		if(MapCamera.Instance == null || MapCamera.Instance.cam == null || !MapCamera.Instance.cam.enabled)  
		{
			return;
		}

		// While the map camera is missing or disabled nothing is polled, so bird counts, flock
		// moves, calls and landings all pause.
		for(LinkedListNode<BirdBlockData> node = activeBlocks.First; node != null; node = node.Next)
		{
			BirdBlockData bd = node.Value;
			bd.Poll();
		}
	}
	/// <summary>
	/// A pooled landing position inside one block that holds at most one bird at a time.
	/// getChildDelay counts down to the next catch attempt, and releaseChildDelay counts down to
	/// sending the caught bird off again.
	/// </summary>
	public class BirdLandingSpot : ClassPool<BirdLandingSpot>
	{
		public Vector3 position;
		public FlockChild landingChild;

		private float getChildDelay = 0f;
		private float releaseChildDelay = 0f;

		/// <summary>
		/// Called before the spot returns to the pool, so a reused spot starts empty with no
		/// pending delays. position is not cleared because InitLandingSpots always overwrites it.
		/// </summary>
		public void Reset()
		{
			landingChild = null;
			getChildDelay = 0f;
			releaseChildDelay = 0f;
		}

		/// <summary>
		/// Takes the first roamer in list order that is flying or soaring and has not dived. It
		/// must also sit inside the vertical angle cone, be strictly within the distance range, and
		/// (when landOnlyFromAbove is set) be higher than the spot. For example, with range 5–50
		/// and a 55° cone, a bird 20 units away at 30° from up is caught.
		/// </summary>
		public void GetFlockChild(BirdBlockData bd, FlockConfig controller)
		{
			if(landingChild != null)
			{
				return;
			}

			getChildDelay -= Time.deltaTime;
			if(getChildDelay > 0f)
			{
				return;
			}

			FlockChild birdToCatch = null;
			LinkedList<FlockChild> roamers = bd.roamers;
			for(LinkedListNode<FlockChild> node = roamers.First; node != null; node = node.Next)
			{
				FlockChild child = node.Value;
				if(child.state == FlockChild.State.flying || child.state == FlockChild.State.soaring)
				{
					if(child.dived == false)
					{
						// The bird's local position is compared directly against the spot's
						// position from nav data.
						Vector3 childPos = child._transform.localPosition;
						float distance = Vector3.Distance(childPos, position);

						float angle = Vector3.Angle(childPos - position, Vector3.up);
						if(angle < controller.landingMaxVerticalAngle)
						{
							if(controller.landOnlyFromAbove == false)
							{
								if(controller.landMaxDistance > distance && controller.landMinDistance < distance)
								{
									birdToCatch = child;
									break;
								}
							}
							else
							{
								if(childPos.y > position.y)
								{
									if(controller.landMaxDistance > distance && controller.landMinDistance < distance)
									{
										birdToCatch = child;
										break;
									}
								}
								
							}
						}

					}
				}
			}

			if(birdToCatch != null)
			{
				landingChild = birdToCatch;
				landingChild.state = FlockChild.State.landing;
				// The bird's waypoint becomes the spot, and its state is now landing. Later catch
				// attempts skip it because they only accept flying or soaring birds.
				birdToCatch.wayPoint = position;

				releaseChildDelay = Random.Range(controller.landedDismountDelay.x, controller.landedDismountDelay.y);
			}

			// The catch delay is redrawn whether or not a bird was caught. With the default 2–4
			// seconds, an empty spot searches at most once every two seconds.
			getChildDelay = Random.Range(controller.landCatchDelay.x, controller.landCatchDelay.y);
		}

		/// <summary>
		/// Replaces the remaining roost time. ReleaseFlockChild sends the bird off on the first
		/// call after the new delay runs out, and a delay of 0 releases it on the next poll.
		/// </summary>
		public void ReleaseFlockChildNow(float delay)
		{
			releaseChildDelay = delay;
		}

		/// <summary>
		/// Releasing marks the bird as dived, so GetFlockChild ignores it until dived is cleared
		/// elsewhere. Its speed drops to zero and its waypoint is raised by 5 units so it climbs
		/// away from the spot. After release a new catch delay starts, so the spot does not grab
		/// another bird at once.
		/// </summary>
		public void ReleaseFlockChild(FlockConfig controller)
		{
			if(landingChild == null)
			{
				return;
			}
			
			releaseChildDelay -= Time.deltaTime;
			if(releaseChildDelay > 0f)
			{
				return;
			}
			
			landingChild.avoid = true;
			landingChild.damping = landingChild.spawner.maxDamping;
			landingChild.animator.Play(landingChild.spawner._flapAnimation);
			landingChild.dived = true;
			landingChild.speed = 0f; // land brakes child
			landingChild.state = FlockChild.State.flying;
			
			landingChild.reEnableAvoidTimer = 0.5f;

			landingChild.Flap();
			landingChild.wayPoint.y += 5f;

			getChildDelay = Random.Range(controller.landCatchDelay.x, controller.landCatchDelay.y);
			landingChild = null;
		}

		/// <summary>
		/// A catch runs before a release. A bird caught this call therefore also has its roost
		/// timer counted down by the same frame's delta in the same call.
		/// </summary>
		public void	LatePoll(BirdBlockData bd, FlockConfig controller)
		{
			GetFlockChild(bd, controller);
			ReleaseFlockChild(controller);
		}

	}

	/// <summary>
	/// Per-region flock state: the birds (roamers), the region's landing spots, and the moving
	/// target point (posBuffer). Init must run before Poll because Poll depends on controller and
	/// navData set there.
	/// </summary>
	public class BirdBlockData : ClassPool<BirdBlockData>
	{
		/// <summary>
		/// The region location is the key that GetActiveBlock and OnCellUnload match against.
		/// </summary>
		public RegionVector loc{get; private set;}
		private MapNavData navData;

		/// <summary>
		/// Poll compares this with posBuffer to detect whether the flock position moved since the
		/// previous poll.
		/// </summary>
		private Vector3 lastPosBuffer = Vector3.zero;
		private float randomPositionTime;
		private int updateCounter;

		public LinkedList<FlockChild> roamers = new LinkedList<FlockChild>();

		public LinkedList<BirdLandingSpot> landingSpots = new LinkedList<BirdLandingSpot>();

		/// <summary>
		/// Reset to zero by Init and ReleaseAllBirds. Poll stops after UpdateChildAmount while this
		/// is zero, so the bird count still adjusts but nothing else runs.
		/// </summary>
		public int activeChildren = 0;

		public Vector3 posBuffer = new Vector3();	

		/// <summary>
		/// Updated to the frame delta only while activeChildren is above zero. Otherwise it keeps
		/// its previous value, which is 0 right after Init.
		/// </summary>
		public float newDelta = 0f;

		private FlockConfig controller;

		private Vector3 myPosition;

		public void Init(VirtualizeScene.Region region)
		{
			navData = region.navData;
			randomPositionTime = 0.0f;
			activeChildren = 0;
			newDelta = 0.0f;
			loc = region.loc;
			// controller must be set before SetFlockRandomPosition and the spawn count below,
			// because both read it.
			controller = navData.flockConfig;
			// The block's centre point is the region's world origin shifted by 80 on x and z and
			// raised by 15. Random flock positions are taken around it.
			myPosition = region.loc.ToWorldPosition();
			myPosition.x += 80f;
			myPosition.z += 80f;
			myPosition.y += 15f;

			SetFlockRandomPosition();
			InitLandingSpots();

			if(controller.spawnSlowly == false)
			{
				// The count is truncated: 90 × 0.5 × 1.0 spawns 45 birds.
				AddChild((int)(controller.numBirdsToSpawn * navData.flockDensityMod * FlockManager.instance.densityModifier));
			}

			randomPositionTime = controller._randomPositionTimer;

			// With spawnSlowly on, roamers is still empty here. The first call interval therefore
			// uses the 10% floor in CalcNextChirp and comes out long.
			CalcNextChirp();

		}

		/// <summary>
		/// Spots are pushed to the front, so the list ends up in reverse index order. Each spot is
		/// lifted 0.25 units above its nav-data position.
		/// </summary>
		void InitLandingSpots()
		{
			int currentCount = navData.landingPositionCount;
			for(int i = 0; i < currentCount; i++)
			{
				BirdLandingSpot spot = ClassPool<BirdLandingSpot>.Spawn();
				Vector3 pos = navData.GetLandingPosition(i, loc);
				pos.y += 0.25f;
				spot.position = pos;

				landingSpots.AddFirst(spot.poolNode);
			}
		}

		void ReleaseLandingSpots()
		{
			while(landingSpots.Count > 0)
			{
				BirdLandingSpot spot = landingSpots.First.Value;
				landingSpots.RemoveFirst();

				spot.Reset();
				spot.Recycle();
			}
		}

		public void Release()
		{
			// Birds are recycled before the spots are cleared, and Reset drops each spot's
			// reference to its landed bird.
			ReleaseAllBirds();
			ReleaseLandingSpots();
		}

		/// <summary>
		/// For each occupied spot, the code projects the spot onto the tap ray to find the nearest
		/// point m. It then takes the squared distance mag from the spot to that point. Spots
		/// within 3 units of the ray (mag &lt; 9) release their bird after mag / 36 seconds. A spot
		/// on the ray releases next poll, and one 3 units off after 0.25 s. At most one scare sound
		/// plays per tap, at the first spot that reacts.
		/// </summary>
		public void OnTap(Vector3 camPoint, Vector3 groundPoint)
		{
			//ray direction
			Vector3 rayDir = Vector3.Normalize(groundPoint - camPoint);
			LinkedListNode<BirdLandingSpot> node = landingSpots.First;
			bool soundPlayed = false;
			while(node != null)
			{
				BirdLandingSpot spot = node.Value;
				node = node.Next;

		        if(spot.landingChild != null)
		        {
					//ray source to sphere center (closest bird should disturb first)
					Vector3 v = spot.position - camPoint;
					float t = Vector3.Dot(v, rayDir);
					Vector3 m = rayDir * t + camPoint;

					//ray source to sphere edge
					Vector3 n = spot.position - m;
					
					//vector projection
					float mag = Vector3.Dot(n,n);
					if(mag < 9f)
					{
						spot.ReleaseFlockChildNow(mag / 36);
						if(soundPlayed == false && controller.scareSounds != null)
						{
							soundPlayed = true;
							controller.scareSounds.PlayOnce(spot.position, 1.0f, 0.0f);
						}
					}
		        }
		    }
		}

		 //add a child from the pool
		public void AddChild(int amount)
		{
			for(int i = 0; i < amount; i ++)
			{

				FlockChild fc = HidePool.instance.Spawn(controller._childPrefab.gameObject).GetComponent<FlockChild>();

				fc.spawner = controller;
				fc.navData = navData;
				fc.bd = this;

				if(fc.node == null)
				{
					fc.node = new LinkedListNode<FlockChild>(fc);
				}
				roamers.AddLast(fc.node);

				fc.Begin();
			}
		}
		
		/// <summary>
		/// Birds are removed from the end of the list, so the newest goes first. End runs before
		/// the object returns to HidePool. The list must hold at least amount birds, and
		/// UpdateChildAmount only asks for one when the count is above target.
		/// </summary>
		public void RemoveChild(int amount)
		{
			for(int i = 0; i < amount; i ++)
			{
				FlockChild child = roamers.Last.Value;
				child.End();

				roamers.Remove(child.node);
				HidePool.instance.Recycle(child.gameObject);
			}
		}		


		private float nextChirp;

		/// <summary>
		/// mod = targetBase / max(current birds, 10% of targetBase). With 90 birds configured and
		/// density 1: 90 present gives mod 1, 45 present gives 2, and none present gives 10. Fewer
		/// birds therefore means longer gaps between calls.
		/// </summary>
		private void CalcNextChirp()
		{
			float densityMod = FlockManager.instance.densityModifier;
			float denominator = Mathf.Max(roamers.Count, controller.numBirdsToSpawn * 0.1f * densityMod);
			float mod = controller.numBirdsToSpawn * densityMod / denominator;

			nextChirp = Random.Range(controller.callFrequency.x * mod, controller.callFrequency.y * mod);
		}

		public void Poll()
		{
			if(activeChildren > 0)
			{
				newDelta = Time.deltaTime;
			}

			// count childern
			UpdateChildAmount();

			if(activeChildren == 0)
			{
				return;
			}

			// The flock position moves only once randomPositionTime has counted down below zero.
			// The countdown then restarts from the configured interval.
			if(controller._randomPositionTimer > 0f)
			{
				randomPositionTime -= newDelta;
				//mover the spawner controller
				if(randomPositionTime < 0f)
				{
					SetFlockRandomPosition();
					randomPositionTime = controller._randomPositionTimer;
				}
			}

			// This is the list index of the bird that voices a call this poll, or -1 for none.
			int playCall = -1;
			if(controller.callSounds != null && roamers.Count > 0)
			{
				nextChirp -= newDelta;
				if(nextChirp <= 0.0f)
				{
					CalcNextChirp();
					playCall = Random.Range(0, roamers.Count);
				}
			}

			// run children update code
			int count = 0;
			LinkedListNode<FlockChild> node = roamers.First;
			// The move check and lastPosBuffer are updated once per poll, so visible birds get one
			// Wander call per move.
			bool changedBuffer = (posBuffer != lastPosBuffer);
			lastPosBuffer = posBuffer;
			while(node != null)
			{
				FlockChild curr = node.Value; //curr == child
				// Only birds with a visible renderer get Wander and Poll, so off-screen birds hold
				// still. Calls are still counted over every bird, visible or not.
				if(curr._rend.isVisible)
				{
					if(changedBuffer)
					{
						curr.Wander(Random.value * controller._forcedRandomDelay);
					}
					curr.Poll();
				}				
				node = node.Next;

				//playing calls here before the heavys will play a call without hearing the child
				if(count == playCall)
				{
					controller.callSounds.PlayOnce(curr._transform.position, 1.0f, 0.0f);
				}

				count ++;

			}

			// Landing spots are polled after the birds have moved, using the roamers list as it
			// stands at that point.
			for(LinkedListNode<BirdLandingSpot> next = landingSpots.First; next != null; next = next.Next)
			{
				next.Value.LatePoll(this, controller);
			}
		}

		/// <summary>
		/// Changes the count by at most one bird per call. A target of 36 with 40 birds present
		/// takes four polls to settle. A negative target matches neither branch and leaves the
		/// count unchanged.
		/// </summary>
		public void  UpdateChildAmount()
		{
			int numberOfBirds = (int)(controller.numBirdsToSpawn * navData.flockDensityMod * FlockManager.instance.densityModifier);

			if(numberOfBirds >= 0 && numberOfBirds < roamers.Count) // remove 1 each frame towards the desired value
			{
				RemoveChild(1);
			}
			else if(numberOfBirds > roamers.Count)// if numberOfBirds is greater than current children add 1 each frame towards the desired value
			{
				AddChild(1);
			}
	
		}        
		
		// set the spawner position to a random position
		public void SetFlockRandomPosition()
		{
			Vector3 pos = Vector3.zero;
			pos.x = Random.Range(-controller.spawnBoxAreaWidth, controller.spawnBoxAreaWidth) + myPosition.x;
			pos.z = Random.Range(-controller.spawnBoxAreaDepth, controller.spawnBoxAreaDepth) + myPosition.z;
			pos.y = Random.Range(-controller.spawnBoxAreaHeight , controller.spawnBoxAreaHeight ) + myPosition.y;

			lastPosBuffer = posBuffer;
			posBuffer = pos;
		}		

		/// <summary>
		/// Empties roamers from the front and returns each bird's object to HidePool.
		/// </summary>
		public void ReleaseAllBirds()
		{
			while(roamers.Count > 0)
			{
				FlockChild child = roamers.First.Value;
				roamers.RemoveFirst();
				HidePool.instance.Recycle(child.gameObject);
			}
			activeChildren = 0;
		}
	}

}
