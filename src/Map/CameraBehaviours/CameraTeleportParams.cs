using System;
using UnityEngine;

namespace Map.CameraBehaviours
{
  /// <summary>
  /// Parameters used by <see cref="AbstractCameraTeleporter"/> when moving to a target position.
  /// </summary>
  public class CameraTeleportParams
  {
    /// <summary>
    /// Target position; which of its components are used depends on the teleporter's move axis.
    /// </summary>
    public Vector3 TeleportTarget;
    public float Delay;
    public CameraTeleportType TeleportType;
    public Action OnCompleteCallback;
  }
}
