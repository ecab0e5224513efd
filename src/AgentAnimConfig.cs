/*
 * Holds the animation clip names an agent uses as editable asset fields, and classifies any
 * animation name by plain string equality against them: idle, crouching, or a state from which
 * shooting is allowed.
 */
using UnityEngine;

/// <summary>
/// Configuration for agent animation names
/// </summary>
[CreateAssetMenu(fileName = "AgentAnimConfig", menuName = "TWD/Agent Anim Config")]
public class AgentAnimConfig : ScriptableObject
{
	public string standing_idle = "Idle";
	public string standing_run = "Run";
	public string standing_death = "Death";
	
	public string standing_to_crouch = "IdleToCrouching";
	public string standing_to_shoot = "IdleToShoot";
	public string standing_shoot = "Shoot";

	public string runtoidle = "RunToIdle";
	public string idletorun = "IdleToRun";

	public string crouch_idle = "CrouchingIdle";
	public string crouch_shoot = "CrouchingShoot";
	public string crouch_death = "CrouchingDeath";

	public bool IsIdle(string anim)
	{
		return (anim == standing_idle || anim == crouch_idle);
	}

	public bool IsCrouching(string anim)
	{
		return (anim == crouch_idle || anim == crouch_shoot || anim == crouch_death);
	}

	public bool CanShoot(string anim)
	{
		// Besides both idle and both shoot states, the transitions into crouching and into
		// shooting also count as able to shoot.
		return (anim == standing_shoot || anim == crouch_shoot || anim == crouch_idle || anim == standing_to_shoot || anim == standing_to_crouch || anim == standing_idle);
	}
}
