/*
 * Lists the roles a talent can be limited to: Any, Attacker or Defender.
 */
using UnityEngine;

public enum TalentRole
{
    Any,
    Attacker,
    Defender
}
