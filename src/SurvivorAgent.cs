/*
 * Drives one squad member that flocks with its squad while traveling and fights while guarding,
 * using the current animation clip name as its state. Flock steers and moves the agent and picks
 * run or idle clips. Poll advances the animator, counts down the targeted timer and, outside
 * traveling, walks the shooting sequence. Shoot stores a target, Poll fires a pooled
 * WeaponFireEffect at it, and OnFireComplete kills the target once the effect reports a hit.
 * DieFromShot starts a death clip, and Resurect or Cleanup return the agent to standing idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SurvivorAgent : WandererAgent {

	/// <summary>
	/// FOREST and MARCHING share values with Guarding and Traveling, so each pair compares equal.
	/// </summary>
	public enum Mode {
		Guarding,
		Traveling,
		FOREST = Guarding,
		MARCHING = Traveling
	}
	
	public WeaponFireEffect fireFX;
	[Validation.Required(1, "Agent without config assigned", true, false)]
	public AgentAnimConfig animCfg;

	public Mode mode =  Mode.Guarding;

	public WandererAgent targetAgent { get; private set; }

	private float targetTime = 0.0f;
	private bool isTargeted = false;
	private WandererAgent shotTarget;

	private bool isDead = false;
	private float deathTimer = 4.0f;
	/// <summary>
	/// Reports death only after the 4-second deathTimer has run out, and Poll decrements that timer
	/// only while a death clip plays.
	/// </summary>
	public bool IsDead() {
		return isDead && deathTimer <= 0.0f;
	}

	public WorldTile filter;

	private Vector3 deathResetPosition;
	public bool standInCombat = true;
	public bool invincible { get; set; }

	public float noiseOffset = 0.5f;

	/// <summary>
	/// False while a target is still waiting to be fired on, and otherwise defers to the config's
	/// rule for the current clip.
	/// </summary>
	public bool CanShoot() {
		return targetAgent == null && animCfg.CanShoot( animator.currentClipName );
	}

	/// <summary>
	/// The push is the unit direction away from the neighbour, scaled down with distance. For
	/// example, if neighborDist were 10 and the gap 4, scaler is 0.6 and the result has length 0.6;
	/// gaps of 10 or more give zero.
	/// </summary>
	Vector3 GetSeparationVector(Transform target, MapSquadController controller) {
		Vector3 diff = _transform.position - target.transform.position;
		float diffLen = diff.magnitude;
		float scaler = Mathf.Clamp01(1.0f - diffLen / MapSquadController.neighborDist);
		return diff * (scaler / diffLen);
	}

	public void Flock(Vector3 target, MapSquadController controller, MapNavData navData) {

		// When not traveling, each call advances the stop sequence one step: run goes to
		// runtoidle, runtoidle goes to idle, and an unfinished idletorun reverses to runtoidle.
		if(mode != Mode.Traveling) {

			if( animator.currentClipName == animCfg.standing_run ) {
				animator.Queue( animCfg.runtoidle, 1.0f );
			} else if ( animator.currentClipName == animCfg.runtoidle ) {
				animator.Queue( animCfg.standing_idle, 1.0f );
			} else if ( animator.currentClipName == animCfg.idletorun ) {
				animator.Queue( animCfg.runtoidle, 1.0f );
			}
			return;
		}

		Vector3 prevPos = _transform.localPosition;
		Quaternion prevRot = _transform.localRotation;
		Vector3 prevForward = _transform.forward;
		Vector3 prevRight = _transform.right;

		// Perlin output in roughly 0..1 is mapped to -1..1, so speed swings by up to
		// velocityVariation as a fraction around 1.1 times the squad speed.
		float noise = Mathf.PerlinNoise (Time.time, noiseOffset) * 2.0f - 1.0f;
		float newSpeed = MapSquadController.speed * 1.1f * (1.0f + noise * MapSquadController.velocityVariation);
		// Only speed-ups apply; a modifier at or below 1 leaves speed unchanged.
		if(controller.cachedSpeedMod > 1.0f) {
			newSpeed *= controller.cachedSpeedMod;
		}

		Vector3 sep = Vector3.zero;
		Vector3 avg = controller.transform.forward;
		Vector3 cent = controller.transform.position;

		float distToTarget = Vector3.Distance(target, prevPos);
		// stayOffset ramps movement down near the target. With neighborDist 10, a distance of 3 or
		// less gives 0, 8 gives 0.5, and 13 or more gives 1.
		float stayOffset = Mathf.Clamp01((distToTarget - MapSquadController.neighborDist * 0.3f) / MapSquadController.neighborDist);

		for (int i= 0; i < controller.survivors.Count; i++) {
			SurvivorAgent other = controller.survivors[i];
			if(other==this)
				continue;
			
			Transform t =other._transform;

			sep += GetSeparationVector(t, controller);
			avg += t.forward;
			cent += t.position;
		}

		// Averaging divides by the whole survivor count, while avg and cent also start from the
		// controller's own forward and position.
		float scalar = 1.0f / controller.survivors.Count;
		avg *= scalar;
		cent *= scalar;
		// Only the direction toward the averaged centre is kept, so cohesion has unit weight
		// whatever the distance.
		cent = (cent - prevPos).normalized;
		
		Vector3 finalVelocity = sep + avg + cent;

		float avgDist = 7.5f;

		Vector3 leftForward = (prevForward + prevRight * 0.75f).normalized;
		Vector3 rightForward = (prevForward - prevRight * 0.75f).normalized;
		float leftDist = navData.RaycastNavData(prevPos, leftForward, avgDist);
		float rightDist = navData.RaycastNavData(prevPos, rightForward, avgDist);
		Debug.DrawLine(prevPos, prevPos + leftForward * rightDist, Color.red);
		Debug.DrawLine(prevPos, prevPos + rightForward * leftDist, Color.blue);

		float cellDist = Vector3.Distance(prevPos, controller.localDestination);
		// Wall avoidance applies only while the agent is farther than one tile from the squad's
		// local destination. It steers toward the side whose nav ray found more clearance, and
		// toward the target when both rays are equal.
		if(cellDist > LocalTile.sTileSize) {
			if(leftDist < avgDist || rightDist < avgDist) {
				if(leftDist > rightDist) {
					Debug.DrawLine(prevPos, prevPos + prevRight, Color.green);
					finalVelocity = finalVelocity + prevRight * MapSquadController.localAvoidance;
				} else if(rightDist > leftDist) {
					Debug.DrawLine(prevPos, prevPos - prevRight, Color.green);
					finalVelocity = finalVelocity - prevRight * MapSquadController.localAvoidance;
				} else {
					Vector3 rot = (target - prevPos).normalized;
					Debug.DrawLine(prevPos, prevPos + rot, Color.green);
					finalVelocity = finalVelocity + rot * MapSquadController.localAvoidance;
				}
			}
		}

		Quaternion targetRot = Quaternion.FromToRotation(Vector3.forward, finalVelocity.normalized);
		
		float deltaTime = Time.deltaTime;
		
		if(targetRot != prevRot) {
			// scale is the share of the previous rotation kept this frame. With rotationCoeff 4
			// and dt 0.016, scale is about 0.94, so the agent turns about 6% of the way toward the
			// new heading.
			float scale = Mathf.Exp(MapSquadController.rotationCoeff * -deltaTime);
			targetRot = Quaternion.Slerp(targetRot, prevRot, scale);
			
			// Pitch and roll are zeroed so the agent stays upright and only yaws.
			Vector3 eulerAngles = targetRot.eulerAngles;
			eulerAngles.x = 0.0f;
			eulerAngles.z = 0.0f;
			_transform.localRotation = Quaternion.Euler (eulerAngles);
		}

		newSpeed *= stayOffset;
		_transform.localPosition = prevPos + _transform.forward * newSpeed * deltaTime;

		// While moving, idletorun is started first and standing_run follows; once stayOffset hits
		// zero, a running agent is sent to runtoidle.
		string currentClip = animator.currentClipName;
		if( stayOffset > 0.0f && currentClip != animCfg.standing_run && currentClip != animCfg.idletorun && currentClip != animCfg.runtoidle  ) {
			animator.Queue( animCfg.idletorun, 1.0f );
		} else if (stayOffset > 0.0f && currentClip == animCfg.idletorun ) {
			animator.Queue( animCfg.standing_run, 1.0f );
		} else if (stayOffset > 0.0f  ) {
			animator.Queue( animCfg.standing_run, 1.0f );
		} else if ( stayOffset <= 0.0f && animator.currentClipName == animCfg.standing_run ) {
			animator.Queue( animCfg.runtoidle, 1.0f );
		}
	}

	void TickTargetTimer(float dt) {
		targetTime -= dt;
		// SetTargeted sets 1.5 seconds here, and while it stays positive IsValidTarget rejects
		// this agent, so a second shooter does not pick it.
		isTargeted = targetTime > 0.0f;
	}

	public override void Poll ()
	{
		animator.DoUpdate();

		float dt = Time.deltaTime;

		TickTargetTimer(dt);

		if(mode == Mode.Traveling)
			return;

		float turnRate = 120.0f;
		bool doRotatePass = false;

		string currentClip = animator.currentClipName;

		// With a target, standing idle begins raising the weapon (standing or crouching per
		// standInCombat), while crouch idle goes straight to crouch_shoot.
		if(targetAgent != null) {
			if( currentClip == animCfg.standing_idle ) {
				if( standInCombat ) {
					animator.Queue( animCfg.standing_to_shoot, 1.0f );
				} else {
					animator.Queue( animCfg.standing_to_crouch, 1.0f );
				}
			} else if ( currentClip == animCfg.crouch_idle ) {
				animator.Queue( animCfg.crouch_shoot, 1.0f );
			}
		}

		if( animator.speed > 0.0f ) {
			if( currentClip == animCfg.standing_to_shoot || currentClip == animCfg.standing_to_crouch ) {
				doRotatePass = true;
				if( currentClip == animCfg.standing_to_shoot) {
					animator.Queue( animCfg.standing_shoot, 1.0f );
				} else  {
					animator.Queue( animCfg.crouch_shoot, 1.0f );
				}

			}
		}

		// A shot fires only when a target waits and no earlier shot is in flight. Moving the
		// target into shotTarget and clearing targetAgent limits each Shoot call to one shot. With
		// no target left, the raise clip is queued at speed -1 so it plays backwards to lower the
		// weapon.
		if( currentClip == animCfg.standing_shoot || currentClip == animCfg.crouch_shoot ) {
			if( targetAgent != null && shotTarget == null ) {

				doRotatePass = true;

				WeaponFireEffect shot = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn( fireFX.gameObject ).GetComponent<WeaponFireEffect>();
				shot.OnHitTarget += OnFireComplete;
				shot.Fire( _transform, targetAgent._transform.localPosition );

				shotTarget = targetAgent;
				targetAgent = null;

				Wanderer w = Wanderer.instance;

				w.survivorGunShot.PlayOnce( _transform.localPosition, 1.0f, 0.0f );
			} else if ( targetAgent == null && shotTarget == null ) {
			 	if( currentClip == animCfg.standing_shoot ) {
					animator.Queue( animCfg.standing_to_shoot, -1.0f );
				} else {
					animator.Queue( animCfg.standing_to_crouch, -1.0f );
				}
			}

		}

		// After a reversed raise clip, the agent returns to standing idle.
		if( animator.speed < 0.0f ) {
			if( currentClip == animCfg.standing_to_shoot || currentClip == animCfg.standing_to_crouch ) {
				animator.Queue( animCfg.standing_idle, 1.0f );
			}
		}

		// Turns toward the target at no more than 120 degrees per second, keeping yaw only.
		if( doRotatePass && targetAgent != null )  {
			Quaternion rot = Quaternion.LookRotation( (targetAgent._transform.localPosition - _transform.localPosition).normalized, Vector3.up  );
			rot = Quaternion.RotateTowards( _transform.localRotation, rot, dt * turnRate );

			Vector3 euler = rot.eulerAngles;
			euler.x = 0.0f;
			euler.z = 0.0f;
			_transform.localRotation = Quaternion.Euler( euler );
		 
		}

		if( currentClip == animCfg.standing_death || currentClip == animCfg.crouch_death ) {
			deathTimer -= dt;

			if(timer > 0.0f) {
				Vector3 pos = _transform.localPosition;
				pos.y = pos.y - dt / 4.0f;
				_transform.localPosition = pos;
			}
		}
	}

	public void Resurect() {
		_transform.localPosition = deathResetPosition;
		invincible = false;
		isTargeted = false;
		targetTime = 0.0f;
		animator.Play( animCfg.standing_idle );
		standInCombat = true;
		shotTarget = null;
		targetAgent = null;
		isDead = false;
	}

	/// <summary>
	/// The targeted flag is cleared even when the shot is ignored because the agent is invincible
	/// or already dead. The current position is saved so Resurect can restore it.
	/// </summary>
	public override void DieFromShot(Vector3 dir) {
		isTargeted = false;

		if(!invincible && !isDead) {
			deathResetPosition = _transform.localPosition;
			isDead = true;
			deathTimer = 4.0f;
			if(animCfg.IsCrouching( animator.currentClipName )) {
				animator.Play( animCfg.crouch_death );
			} else  {
				animator.Play( animCfg.standing_death );
			}

			Wanderer w = Wanderer.instance;
			w.survivorGunDeath.PlayOnce( _transform.localPosition, 1.0f, 0.0f );
		}

	}

	/// <summary>
	/// A null tile accepts any tile; otherwise the tile must equal filter.
	/// </summary>
	public override bool IsValidTarget (WorldTile? wt) {
		return isDead == false && mode == Mode.Guarding && !isTargeted && (!wt.HasValue || wt.Value == filter);
	}

	public override void SetTargeted ()
	{
		isTargeted = true;
		targetTime = 1.5f;
	}

	/// <summary>
	/// Unlike Resurect, this keeps the position and standInCombat and also clears blockOwner and
	/// navData.
	/// </summary>
	public override void Cleanup ()
	{
		blockOwner = null;
		invincible = false;
		isTargeted = false;
		targetTime = 0.0f;
		animator.Play( animCfg.standing_idle );
		shotTarget = null;
		targetAgent = null;
		navData = null;
		isDead = false;
	}

	public void Shoot(WandererAgent wa) {
		targetAgent = wa;
	}

	/// <summary>
	/// The handler is removed first because the effect came from a pool, so a later shot does not
	/// call this agent twice.
	/// </summary>
	void OnFireComplete(WeaponFireEffect effect) {
		effect.OnHitTarget -= OnFireComplete;

		if(shotTarget != null) {
			shotTarget.DieFromShot( Vector3.zero  );
			shotTarget = null;
		}
	}
}
