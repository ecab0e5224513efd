/*
 * Computes how long a camera teleport should take from the distance it covers, and whether a move
 * is short enough to animate. The distance is clamped to the range MinDistance to MaxDistance and
 * divided by MaxDistance. SpeedCurve is then evaluated at that fraction and the result is scaled
 * by TeleportDuration.
 */
using UnityEngine;

[CreateAssetMenu] 
public class CameraTeleportSettings : ScriptableObject 
{
    public AnimationCurve SpeedCurve = null;
    public float TeleportDuration = 0.33f;
    public float MinDistance = 0f;
    public float MaxDistance = 10.0f;

    public float GetRangeDuration(Vector3 currentPos)
    {
        float clamp = Mathf.Clamp(Vector3.Distance(currentPos, MapCamera.Instance.transform.position), MinDistance, MaxDistance);
        // With MinDistance 0 and MaxDistance 10, a distance of 5 gives 0.5, so the result is
        // SpeedCurve(0.5) * 0.33. Any distance of 10 or more evaluates the curve at 1.
        float lerp = clamp / MaxDistance;
        return SpeedCurve.Evaluate(lerp) * TeleportDuration;
    }

    public float GetRangeDuration(float range)
    {
        float clamp = Mathf.Clamp(range, MinDistance, MaxDistance);
        float lerp = clamp / MaxDistance;
        return SpeedCurve.Evaluate(lerp) * TeleportDuration;
    }

    public bool IsWithinLerpTeleportRange(Vector3 startPos, Vector3 endPos)
    {
        var moveDist = Vector3.Distance(startPos, endPos);
        return moveDist < MaxDistance;
    }
}
