/*
 * Fills each visible map block with wandering agents, walks and animates them, and turns taps into
 * kills that now and then ask the server for a reward. Wanderer follows the scene's cell
 * visibility: a shown region gets a pooled BlockData, and a hidden region has its agents released
 * and its block recycled. Each Update, while the map camera is enabled, every block tops up its
 * agents and then polls them. An agent sits in its block's activeAgents list and spatial hash
 * through nodes it owns, and RemoveEntry unlinks both. WandererAgentZombie runs an idle, walk and
 * death state machine inside Poll.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;



public class Wanderer : MonoBehaviour {
	/// <summary>
	/// Kills between rewards are drawn from 3 to 9, because the int Random.Range excludes its upper
	/// bound. The upper constant also sets how many random cells Spawn tries per agent.
	/// </summary>
	private const int MIN_KILLS_UNTIL_REWARD = 3;
	private const int MAX_KILLS_UNTIL_REWARD = 10;

	[Validation.Required("missing virtualize scene")]
	public VirtualizeScene scene;
	[Validation.Required("missing walkers", false)]
	public WandererAgentZombie[] walkers;
	[Validation.Required("missing map camera")]
	public MapCamera mapCam;

	/// <summary>
	/// Per-block cap before density and clear-space scaling.
	/// </summary>
	public static int maxWalkersPerBlock = 150;

	public static Vector3 lastKillPosition = Vector3.zero;

	private static bool allowWalkerKillRewards = true;

	/// <summary>
	/// Starts at 1, so the first counted kill sends a reward request.
	/// </summary>
	private static int killsToNextReward = 1;

	/// <summary>
	/// Per-region agent state, pooled through ClassPool and linked into activeBlocks by its own
	/// poolNode.
	/// </summary>
	public class BlockData : ClassPool<Wanderer.BlockData> {
		public MapNavData navData;
		public RegionVector loc;
		public int curWalkerCount;

		public int maxWalkers;

		/// <summary>
		/// A 16 by 16 grid over a 160 by 160 area, the same size as a block; Init recenters it on
		/// the block.
		/// </summary>
		public SpacialHash hash = new SpacialHash(16, 1, 16, new Bounds(Vector3.zero, new Vector3(160, 100, 160)));
		public LinkedList<WandererAgent> activeAgents = new LinkedList<WandererAgent>();

		public float nextChirp;

		public float tapDistanceThreshold = 2.4f;

		private void CalcNextChirp(Wanderer w) {
			nextChirp = UnityEngine.Random.Range(w.chirpFrequency.x, w.chirpFrequency.y);
		}

		public void Init(VirtualizeScene.Region region, Wanderer w, int _maxWalkers) {
			navData = region.navData;
			if(navData == null) Debug.LogError("NavData missing from block " + region.bundleName);
			// The cap is scaled by how much of the block is open: 150 with clearSpacePercentage
			// 0.4 gives 60.
			maxWalkers = (int)(_maxWalkers*navData.clearSpacePercentage);
			loc = region.loc;

			float halfway = 80.0f;
			// Block centre: loc (2, 3) gives (400, 0, 560).
			hash.Recenter(new Vector3(loc.x * halfway * 2 + halfway, 0, loc.y * halfway * 2 + halfway));
			CalcNextChirp(w);
		}

		public void Release(LinkedList<WandererAgent> ownerList) {
			LinkedListNode<WandererAgent> node = ownerList.First;
			while(node != null) {
				WandererAgent w = node.Value;
				// Next is read first, because RemoveEntry unlinks this agent's node from the list.
				node = node.Next;
				w.blockOwner.RemoveEntry(w);
				w.Cleanup();
			}
		}

		/// <summary>
		/// Detaches an agent from the block: clears the owner, removes the hash entry, recycles the
		/// pooled object, and unlinks activeNode from whichever list holds it.
		/// </summary>
		public void RemoveEntry(WandererAgent w) {
			w.blockOwner = null;
			hash.Remove(w.spacialNode);
			if(HidePool.exists) HidePool.instance.Recycle(w.gameObject);
			w.activeNode.List.Remove(w.activeNode);
		}

		public WandererAgent SpawnEntry(WandererAgent prefab, NavVector origin, LinkedList<WandererAgent> ownerList) {
			// Returns null without a pool or prefab, before anything is linked.
			if(HidePool.instance == null || prefab == null) return null;
			GameObject g = HidePool.instance.Spawn(prefab.gameObject);
			WandererAgent newWanderer = g.GetComponent<WandererAgent>();

			ownerList.AddFirst(newWanderer.activeNode);
			newWanderer.blockOwner = this;

			newWanderer.curLoc = origin;
			Vector3 localPos = navData.SubdivisionToPosition(origin);
			// Jitter within 0.35 of a subdivision step each way, then a shift by the block's
			// 160-unit offset.
			localPos.x += UnityEngine.Random.Range(-MapNavData.subStep, MapNavData.subStep) * 0.35f;
			localPos.z += UnityEngine.Random.Range(-MapNavData.subStep, MapNavData.subStep) * 0.35f;

			Vector3 blockOffset = new Vector3(loc.x * 160.0f, 0, loc.y * 160.0f);
			blockOffset.x += localPos.x;
			blockOffset.z += localPos.z;
			newWanderer._transform.localPosition = blockOffset;

			newWanderer._transform.localRotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0, 360), 0));
			newWanderer.timer = UnityEngine.Random.Range(0, 1.0f);

			// The hash node is made once per agent and kept across pool reuse.
			if(newWanderer.spacialNode == null) newWanderer.spacialNode = new SpacialHash.IntrusiveNode(newWanderer);

			hash.Add(newWanderer, newWanderer.spacialNode);
			curWalkerCount++;
			newWanderer.SetNavData(loc, navData);

			return newWanderer;
		}

		public void Move(Wanderer owner) {
			// -1 means no chirp this frame. When the countdown ends, one agent position is picked
			// at random and the countdown restarts.
			int chirpIndex = -1;
			if(owner.zombieChirps != null && activeAgents.Count > 0) {
				nextChirp -= Time.deltaTime;
				if(nextChirp <= 0) {
					CalcNextChirp(owner);
					chirpIndex = UnityEngine.Random.Range(0, activeAgents.Count);
				}
			}
			int index = 0;
			LinkedListNode<WandererAgent> node = activeAgents.First;
			while(node != null) {
				WandererAgent w = node.Value;
				w.Poll();
				// Only the agent at the chosen position is asked to chirp. A false return advances
				// the counter once more, so no other agent is asked this frame.
				if(index == chirpIndex && w.Chirp(owner) == false) index++;
				index++;
				node = node.Next;
			}

			hash.UpdateGameObjects();
		}

		/// <summary>
		/// Refills up to maxWalkers, adding at most 30 agents per call. Each agent tries up to 10
		/// random cells and rejects any cell set in either the nav grid or the base grid; one
		/// failed search ends the call.
		/// </summary>
		public void Spawn(WandererAgent[] walkers) {
			int tries = 0;
			while(curWalkerCount < maxWalkers
			      && walkers != null && walkers.Length > 0
			      && tries < 30) {
				int x = 0, y = 0;
				bool found = false;
				for(int i = 0; i < MAX_KILLS_UNTIL_REWARD; i++) {
					x = UnityEngine.Random.Range(0, navData.navData.size);
					y = UnityEngine.Random.Range(0, navData.navData.size);
					bool block = navData.navData.GetBit(x, y);

					block = block || navData.baseData.GetBit(x, y);
					if(block == false) {
						found = true;
						break;
					}
				}

				tries++;
				if(found == false) break;
				WandererAgent prefab = walkers[UnityEngine.Random.Range(0, walkers.Length)];

				SpawnEntry(prefab, new NavVector(x, y), activeAgents);
			}
		}

		/// <summary>
		/// Searches the hash cell under pos and its eight neighbours for the nearest valid agent,
		/// and kills it only if it lies closer than tapDistanceThreshold.
		/// </summary>
		public void OnTap(Vector3 pos) {
			WandererAgent closest = null;
			float closestRange = float.MaxValue;
			for(int x = -1; x <= 1; x++) {
				for(int y = -1; y <= 1; y++) {
					SpacialHash.IntrusiveNode w = hash.GetOrNull(pos, new IntVector3(x, 0, y));
					while(w != null) {
						WandererAgent agent =  w.owner as WandererAgent;
						if(agent.IsValidTarget(null)) {
							float dist = Vector3.Distance(pos, agent._transform.localPosition);
							if(dist < closestRange) {
								closest = agent;
								closestRange = dist;
							}
						}
						w = w.next;
					}
				}
			}
			if(closestRange < tapDistanceThreshold && closest != null) {
				closest.Tapped();
				// Lowers this block's cap, so Spawn does not refill the killed agent.
				maxWalkers--;

				if(allowWalkerKillRewards) {
					// queue up the next reward!
					lastKillPosition = closest._transform.localPosition;
					killsToNextReward--;
					// When the counter reaches zero, the next gap of 3 to 9 kills is drawn and the
					// request is sent.
					if(killsToNextReward == 0) {
						killsToNextReward = UnityEngine.Random.Range(MIN_KILLS_UNTIL_REWARD, MAX_KILLS_UNTIL_REWARD);
						NetMsg.Send("character/kill_walker", true, HudPanel.OnKillWalkerSuccess);
					}
				}
			}
		}
	}

	/// <summary>
	/// Range in seconds between chirps, from x to y.
	/// </summary>
	public Vector2 chirpFrequency = new Vector2(0.8f, 2);

	[Validation.Required("missing zombie chips sounds")]
	public SoundFX zombieChirps;
	[Validation.Required("missing zombie tap sounds")]
	public SoundFX zombieTapDeaths;
	[Validation.Required("missing zombie gun death sounds")]
	public SoundFX zombieGunDeaths;

	[Validation.Required("missing survivor gun shot sounds")]
	public SoundFX survivorGunShot;
	[Validation.Required("missing survivor gun death sounds")]
	public SoundFX survivorGunDeath;

	public static Wanderer instance = null;

	[HideInInspector]
	public float densityModifier = 1.0f;
	/// <summary>
	/// One BlockData per visible region.
	/// </summary>
	private LinkedList<BlockData> activeBlocks = new LinkedList<BlockData>();

	private float tapTimeout = 0.75f;
	private float lastTapTime = 0.0f;
	
	/// <summary>
	/// Linear search by region location; returns null when that region has no block.
	/// </summary>
	public BlockData GetActiveBlock(RegionVector loc) {
		LinkedListNode<BlockData> node = activeBlocks.First;
		while(node != null) {
			BlockData data = node.Value;
			if(data.loc == loc) return data;
			node = node.Next;
		}
		return null;
	}
	
	void Awake() {
		instance = this;
		scene.OnCellVisibilityChange += OnCellVisibilityChange;
	}

	void Start() {
		if(PerformanceManager.exists) {
			// ambientWalkers is read as a percent: 50 gives a modifier of 0.5.
			densityModifier = (int)PerformanceManager.currentLevel.ambientWalkers / 100.0f;
		}

		// Per-prefab pool size: with density 1 and 3 prefabs, 150 / 3 = 50, times 16 gives 800.
		int preallocCount = (int)((maxWalkersPerBlock * densityModifier) / walkers.Length) * 16;

		for(int i = 0; i < walkers.Length; i++) {
			WandererAgentZombie w = walkers[i];
			if(HidePool.instance != null && w != null) {
				HidePool.instance.Preallocate(w.gameObject, preallocCount);
			}
		}
	}

	void OnCellLoad(VirtualizeScene.Region region) {
		BlockData data = ClassPool<BlockData>.Spawn();
		data.Init(region, this, (int)(densityModifier * maxWalkersPerBlock));

		activeBlocks.AddFirst(data.poolNode);
	}

	/// <summary>
	/// Releases and recycles only the first block at the region's location, then stops.
	/// </summary>
	void OnCellUnload(VirtualizeScene.Region region) {
		LinkedListNode<BlockData> node = activeBlocks.First;
		while(node != null) {
			// Next is saved first, because the matching node is removed from activeBlocks.
			LinkedListNode<BlockData> prevNode = node;
			node = node.Next;
			BlockData data = prevNode.Value;
			if(data.loc == region.loc) {
				data.Release(data.activeAgents);
				data.curWalkerCount = 0;
				data.navData = null;
				activeBlocks.Remove(data.poolNode);
				data.Recycle();
				return;
			}
		}
	}

	private void OnCellVisibilityChange(VirtualizeScene.Region region) {
		if(region.isVisible) OnCellLoad(region);
		else OnCellUnload(region);
	}

	void Spawn() {
		LinkedListNode<BlockData> node = activeBlocks.First;
		while(node != null) {
			LinkedListNode<BlockData> prevNode = node;
			node = node.Next;
			BlockData data = prevNode.Value;
			data.Spawn(walkers);
		}
	}

	void Move(Wanderer owner) {
		LinkedListNode<BlockData> node = activeBlocks.First;
		while(node != null) {
			LinkedListNode<BlockData> prevNode = node;
			node = node.Next;
			BlockData data = prevNode.Value;
			data.Move(owner);
		}
	}

	void Update() {

		// Nothing spawns or moves while the map camera is missing or disabled.
		if(MapCamera.Instance == null || MapCamera.Instance.cam == null || !MapCamera.Instance.cam.enabled) return;

		// Spawning runs before movement, so new agents poll in the same frame.
		Spawn();
		Move(this);
	}
}

/// <summary>
/// Base agent with no-op behaviour. It owns the list node and hash node that link it into a block.
/// </summary>
public class WandererAgent : MonoBehaviour {
	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public NavVector curLoc;
	[HideInInspector]
	public NavVector target;
	[HideInInspector]
	public float timer;
	public SpacialHash.IntrusiveNode spacialNode;
	/// <summary>
	/// Made once in Awake and reused, so RemoveEntry can unlink it without searching the list.
	/// </summary>
	public LinkedListNode<WandererAgent> activeNode;
	[HideInInspector]
	public Wanderer.BlockData blockOwner;
	[HideInInspector]
	public Renderer rend;

	public MeshAnimator animator {get; private set;}

	protected RegionVector myRegionVec;
	protected MapNavData navData;

	[HideInInspector]
	public Vector3 targetPos = Vector3.zero;
	[HideInInspector]
	public Quaternion targetDir = Quaternion.identity;

	void Awake() {
		animator = GetComponent<MeshAnimator>();
		activeNode = new LinkedListNode<WandererAgent>(this);
		rend = GetComponent<Renderer>();
		_transform = transform;
	}

	public void SetNavData(RegionVector loc, MapNavData navDta) {
		myRegionVec = loc;
		navData = navDta;
	}

	public virtual bool Chirp(Wanderer owner) {return false;}
	public virtual void Poll() {}
	public virtual void Cleanup() {}
	public virtual void DieFromShot(Vector3 dir) {}


	/// <summary>
	/// Base agents always count as tap targets.
	/// </summary>
	public virtual bool IsValidTarget(WorldTile? wt = null) {return true;}
	public virtual void SetTargeted() {}
	public virtual void Tapped() {}
}

public class WandererAgentZombie : WandererAgent {
	[Validation.Required("missing explosion animation")]
	public MeshAnimator explodeAbove;
	[Validation.Required("missing explosion fx")]
	public ParticleSystem explodeAboveFX;

	/// <summary>
	/// Shared scratch buffer for every zombie, refilled by GetNeightbors before each read.
	/// </summary>
	private static BitGrid.Neighbors neighbors = new BitGrid.Neighbors();
	public enum State {
		Idle = 0,
		Walk
		, DieFromTap
		, DieFromShot
	}
	public WandererAgentZombie.State state;
	private MeshAnimator explosionInstance;
	private ParticleSystem explosionFXInstance;

	private bool isTargeted;
	private float targetCooldown;
	/// <summary>
	/// Not a target while on targeting cooldown or while dying.
	/// </summary>
	public override bool IsValidTarget(WorldTile? wt) {
		return isTargeted == false && state != State.DieFromShot && state != State.DieFromTap;
	}

	public override void SetTargeted() {
		// Poll counts this down and clears isTargeted when it runs out.
		targetCooldown = 1.5f;
		isTargeted = true;
	}

	/// <summary>
	/// Starts a tap death: spawns the explosion mesh and particles at the agent's pose, hides its
	/// renderer, and sets a 5-second timer that Poll counts down before EndDeath.
	/// </summary>
	public override void Tapped() {
		Vector3 pos = _transform.localPosition;
		Quaternion rot = _transform.localRotation;

		state = State.DieFromTap;
		GameObject instance = HidePool.instance.Spawn(explodeAbove.gameObject);
		explosionInstance = instance.GetComponent<MeshAnimator>();
		explosionInstance.transform.localPosition = pos;
		explosionInstance.transform.localRotation = rot;

		GameObject effectInstance = HidePool.instance.Spawn(explodeAboveFX.gameObject);
		explosionFXInstance = effectInstance.GetComponent<ParticleSystem>();
		explosionFXInstance.transform.localPosition = pos;
		explosionFXInstance.transform.localRotation = rot;
		explosionFXInstance.Play(true);

		explosionInstance.Play("explode");
		rend.enabled = false;
		timer = 5;
		isTargeted = false;

		Wanderer w = Wanderer.instance;
		w.zombieTapDeaths.PlayOnce(pos);
	}

	/// <summary>
	/// Same sequence as Tapped, with the shot state and the gun death sound.
	/// </summary>
	public override void DieFromShot(Vector3 dir) {
		Vector3 pos = _transform.localPosition;
		Quaternion rot = _transform.localRotation;

		state = State.DieFromShot;
		GameObject instance = HidePool.instance.Spawn(explodeAbove.gameObject);
		explosionInstance = instance.GetComponent<MeshAnimator>();
		explosionInstance.transform.localPosition = pos;
		explosionInstance.transform.localRotation = rot;

		GameObject effectInstance = HidePool.instance.Spawn(explodeAboveFX.gameObject);
		explosionFXInstance = effectInstance.GetComponent<ParticleSystem>();
		explosionFXInstance.transform.localPosition = pos;
		explosionFXInstance.transform.localRotation = rot;
		explosionFXInstance.Play(true);

		explosionInstance.Play("explode");
		rend.enabled = false;
		timer = 5;
		isTargeted = false;

		Wanderer w = Wanderer.instance;
		w.zombieGunDeaths.PlayOnce(pos);
	}
	
	private void SetIdle(float time) {
		state = State.Idle;
		timer = time;
		animator.Play("idle");
	}

	/// <summary>
	/// Picks a random open neighbour cell and a point 0.25 to 0.75 of a step inside it. With no
	/// open neighbour, the target stays the current cell, targetPos keeps its old value, and a
	/// short random timer is set.
	/// </summary>
	private void SetWalk(RegionVector loc, MapNavData navData) {
		timer = 0;

		navData.navData.GetNeightbors(curLoc.x, curLoc.y, ref neighbors);

		IntVector2 dir = neighbors.GetRandom();
		if(dir != IntVector2.zero) {
			state = State.Walk;
			animator.Play("walk");

			target = curLoc;
			target.x += dir.x;
			target.y += dir.y;

			targetPos = navData.SubdivisionToPosition(target);
			targetPos.x += loc.x * 160.0f;
			targetPos.z += loc.y * 160.0f;

			targetPos.x += UnityEngine.Random.Range(0.25f, 0.75f) * MapNavData.subStep;
			targetPos.z += UnityEngine.Random.Range(0.25f, 0.75f) * MapNavData.subStep;

			targetDir = Quaternion.LookRotation(Vector3.Normalize(targetPos - _transform.position));
		} else {
			target = curLoc;
			timer = UnityEngine.Random.Range(0.01f, 1.0f);
			state = State.Walk;
		}
	}

	private void SetRandomState(RegionVector loc, MapNavData navData) {
		float val = UnityEngine.Random.Range(0.0f, 1.0f);
		// Above 0.5 the agent idles for val seconds, so 0.5 to 1; otherwise it walks.
		if(val > 0.5f) SetIdle(val);
		else SetWalk(loc, navData);
	}

	/// <summary>
	/// Only turns toward targetPos, at 90 degrees per second; position is not changed here.
	/// </summary>
	private void ProcessWalk() {
		animator.Queue("walk", 1);

		Vector3 pos = _transform.localPosition;
		targetDir = Quaternion.LookRotation((targetPos - pos).normalized);
		_transform.localRotation = Quaternion.RotateTowards(_transform.localRotation, targetDir, Time.deltaTime*90);

		// Within 0.5 units the agent takes the target cell and idles for 0 or for 0.5 to 1
		// seconds. An idle of 0 picks a new state on the next poll.
		if((pos - targetPos).magnitude < .5f) {
			float val = UnityEngine.Random.Range(0.0f, 1.0f);
			curLoc = target;
			SetIdle(val < 0.5f ? 0 : val);
		}
	}

	private void EndDeath() {
		blockOwner.RemoveEntry(this);
		Cleanup();
	}

	/// <summary>
	/// Resets the agent to visible idle and returns any explosion objects to the pool.
	/// </summary>
	public override void Cleanup() {
		timer = 0;
		rend.enabled = true;
		state = State.Idle;

		if(explosionInstance != null) HidePool.instance.Recycle(explosionInstance.gameObject);
		if(explosionFXInstance != null) {
			explosionFXInstance.Stop();
			HidePool.instance.Recycle(explosionFXInstance.gameObject);
		}

		explosionInstance = null;
		explosionFXInstance = null;
	}

	public override void Poll() {
		if(targetCooldown > 0) {
			targetCooldown -= Time.deltaTime;
			if(targetCooldown < 0) {
				targetCooldown = 0;
				isTargeted = false;
			}
		}

	    bool isVisible = rend.isVisible;

	    // ALWAYS finish death animations so they don't appear to clip through the ground
	    // when they disappear.
        if (!isVisible && state != State.DieFromTap && state != State.DieFromShot) {
		    // Living agents off screen skip animation. Cleanup clears a pending timer, so the
		    // agent picks a fresh state once it is seen again.
		    if (timer > 0) Cleanup();

			return;
		}
		// Death states pass through the switch and are handled in the block below.
		animator.DoUpdate();

		switch(state) {
			case State.Idle:
				timer -= Time.deltaTime;
				if(timer < 0) {
					SetRandomState(myRegionVec, navData);
				}
				break;

			case State.Walk:
				ProcessWalk();
				break;
		}

		if(state == State.DieFromTap || state == State.DieFromShot) {
			if(timer > 0) {
				timer -= Time.deltaTime;
				if(timer < 0) {
					EndDeath();
					return;
				} else {
					Transform tr = explosionInstance.transform;
					Vector3 pos = tr.position;
					// Sinks the explosion along a square curve: at timer 2.5, (5 - 2.5) / 5 = 0.5,
					// squared is 0.25, so y is -0.25. It reaches -1 as the timer ends.
					pos.y = (5.0f - timer) / 5.0f;
					pos.y *= pos.y;	//exponential curve
					pos.y = -pos.y;
					tr.position = pos;
				}
			}

			explosionInstance.DoUpdate();
		}
	}

	public override bool Chirp(Wanderer w) {
		w.zombieChirps.PlayOnce(_transform.localPosition);
		return true;
	}



}
