using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One bird of a map block's flock. FlockManager.BirdBlockData spawns it from the HidePool, polls
/// it while it is on screen and hands it to landing spots. It flies from waypoint to waypoint
/// around the block's flock centre, now and then soaring or diving, and climbs away from the
/// terrain's heightfield ahead of it.
/// </summary>
public class FlockChild : MonoBehaviour
{
	public enum State
	{
		flying,
		soaring,
		/// <summary>
		/// Caught by a landing spot: the bird heads for wayPoint, the spot, and sits there until the
		/// spot lets it go.
		/// </summary>
		landing
	}

	[HideInInspector]
	public Transform _transform;
	[HideInInspector]
	public Renderer _rend;

	public MeshAnimator animator { get; private set; }

	[HideInInspector]
	public State state;

	/// <summary>
	/// Set while diving and after leaving a landing spot; a dived bird is not caught by a spot.
	/// </summary>
	[HideInInspector]
	public bool dived;

	/// <summary>
	/// Whether the bird steers away from the heightfield; a bird leaving its perch goes without it
	/// until reEnableAvoidTimer runs out.
	/// </summary>
	[HideInInspector]
	public bool avoid = true;
	[HideInInspector]
	public float reEnableAvoidTimer;

	[HideInInspector]
	public Vector3 wayPoint;
	[HideInInspector]
	public float speed;
	[HideInInspector]
	public float damping;

	[HideInInspector]
	public FlockConfig spawner;
	[HideInInspector]
	public MapNavData navData;
	[HideInInspector]
	public FlockManager.BirdBlockData bd;

	/// <summary>
	/// The bird's place in its block's roamers list, kept while it is pooled.
	/// </summary>
	[HideInInspector]
	public LinkedListNode<FlockChild> node;

	private float targetSpeed;
	private float soarTimer;
	private float wanderTimer = -1f;
	private bool landed;

	void Awake()
	{
		_transform = transform;
		_rend = GetComponent<Renderer>();
		animator = GetComponent<MeshAnimator>();
	}

	/// <summary>
	/// Starts a freshly spawned bird somewhere in the spawn box around the flock centre, with its
	/// own size, speed and turning.
	/// </summary>
	public void Begin()
	{
		Vector3 box = new Vector3(spawner.spawnBoxWidth, spawner.spawnBoxHeight, spawner.spawnBoxDepth);
		_transform.position = bd.posBuffer + Vector3.Scale(box, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
		float scale = Random.Range(spawner.minScale, spawner.maxScale);
		_transform.localScale = new Vector3(scale, scale, scale);

		state = State.flying;
		dived = false;
		avoid = true;
		landed = false;
		reEnableAvoidTimer = 0f;
		soarTimer = 0f;
		wanderTimer = -1f;

		damping = Random.Range(spawner.minDamping, spawner.maxDamping);
		targetSpeed = Random.Range(spawner.minSpeed, spawner.maxSpeed);
		speed = targetSpeed;
		animator.speed = Random.Range(spawner._minAnimationSpeed, spawner._maxAnimationSpeed);

		NewWaypoint();
		Flap();

		bd.activeChildren++;
	}

	public void End()
	{
		bd.activeChildren--;
	}

	/// <summary>
	/// Back to flapping flight, with a new speed to reach.
	/// </summary>
	public void Flap()
	{
		landed = false;
		soarTimer = 0f;
		targetSpeed = Random.Range(spawner.minSpeed, spawner.maxSpeed);
		animator.Play(spawner._flapAnimation);
	}

	/// <summary>
	/// Picks a new waypoint after delay seconds; a landing bird keeps its spot.
	/// </summary>
	public void Wander(float delay)
	{
		wanderTimer = delay;
	}

	public void Poll()
	{
		float dt = bd.newDelta;

		animator.DoUpdate();

		if (reEnableAvoidTimer > 0f)
		{
			reEnableAvoidTimer -= dt;
			if (reEnableAvoidTimer <= 0f)
			{
				avoid = true;
			}
		}

		if (wanderTimer >= 0f)
		{
			wanderTimer -= dt;
			if (wanderTimer < 0f && state != State.landing)
			{
				NewWaypoint();
			}
		}

		if (state == State.landing)
		{
			Land(dt);
			return;
		}

		UpdateSoaring(dt);
		Fly(dt, speed, damping);

		// A bird that reaches its waypoint takes the next one; with _childTriggerPos it also moves
		// the whole flock's centre.
		if ((wayPoint - _transform.position).magnitude < spawner.waypointDistance)
		{
			if (spawner._childTriggerPos)
			{
				bd.SetFlockRandomPosition();
			}
			NewWaypoint();
		}
	}

	/// <summary>
	/// Heads for the landing spot, slower and turning harder, glides the last landDistance onto it
	/// and then sits idle.
	/// </summary>
	private void Land(float dt)
	{
		if (landed)
		{
			return;
		}

		Vector3 toSpot = wayPoint - _transform.position;
		float distance = toSpot.magnitude;
		if (distance > spawner.landDistance)
		{
			Fly(dt, speed * spawner.landingSpeedModifier, damping * spawner.landingTurnSpeedModifier);
			if (spawner.landWithSoar && animator.currentClipName != spawner._soarAnimation)
			{
				animator.Play(spawner._soarAnimation);
			}
			return;
		}

		float step = speed * spawner.landingSpeedModifier * dt;
		if (distance <= step)
		{
			_transform.position = wayPoint;
			if (spawner.landingRandomRotation)
			{
				_transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
			}
			else
			{
				_transform.rotation = Quaternion.Euler(0f, _transform.rotation.eulerAngles.y, 0f);
			}
			animator.Play(spawner._idleAnimation);
			landed = true;
			return;
		}

		_transform.position += toSpot / distance * step;
		if (toSpot.x != 0f || toSpot.z != 0f)
		{
			_transform.rotation = Quaternion.Slerp(_transform.rotation, Quaternion.LookRotation(new Vector3(toSpot.x, 0f, toSpot.z)), dt * damping * spawner.landingTurnSpeedModifier);
		}
	}

	/// <summary>
	/// Turns towards the waypoint, or up and away from the heightfield ahead, and moves forward.
	/// Flat flight keeps the bird from pitching as far up or down as the waypoint would take it.
	/// </summary>
	private void Fly(float dt, float moveSpeed, float turnDamping)
	{
		speed = Mathf.Lerp(speed, targetSpeed, dt);

		Vector3 heading = wayPoint - _transform.position;
		bool flat = (state == State.soaring) ? spawner.flatSoar : spawner.flatFly;
		if (flat)
		{
			heading.y *= 0.5f;
		}

		if (avoid && spawner.birdAvoidDown && navData != null
			&& navData.RaycastHeightField(_transform.position, _transform.forward, spawner.birdAvoidDistanceMax))
		{
			heading = _transform.forward + Vector3.up;
			turnDamping += spawner.birdAvoidVerticalForce * 0.01f;
		}

		if (heading != Vector3.zero)
		{
			_transform.rotation = Quaternion.Slerp(_transform.rotation, Quaternion.LookRotation(heading), dt * turnDamping);
		}

		_transform.position += _transform.forward * moveSpeed * dt;
	}

	/// <summary>
	/// Flying birds start soaring now and then, and soaring ones flap again after soarMaxTime.
	/// </summary>
	private void UpdateSoaring(float dt)
	{
		if (state == State.soaring)
		{
			soarTimer += dt;
			if (spawner.soarMaxTime > 0f && soarTimer > spawner.soarMaxTime)
			{
				state = State.flying;
				Flap();
			}
		}
		else if (Random.value < spawner.soarFrequency * dt)
		{
			state = State.soaring;
			soarTimer = 0f;
			animator.Play(spawner._soarAnimation);
		}
	}

	/// <summary>
	/// A random point in the spawn box around the flock centre; now and then one diveDepth lower,
	/// which marks the bird as dived until its next waypoint.
	/// </summary>
	private void NewWaypoint()
	{
		wanderTimer = -1f;

		Vector3 box = new Vector3(spawner.spawnBoxWidth, spawner.spawnBoxHeight, spawner.spawnBoxDepth);
		wayPoint = bd.posBuffer + Vector3.Scale(box, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)));

		dived = Random.value < spawner.diveFrequency;
		if (dived)
		{
			wayPoint.y -= spawner.diveDepth;
		}
	}
}
