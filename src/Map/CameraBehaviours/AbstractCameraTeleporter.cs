/*
 * Base teleporter that moves this object's parent transform toward a target, either by an animated
 * move or at once. GoTo sets IsTeleporting and passes the target and callback to the subclass's
 * GoToLerp or GoToInstant. The subclass must finish through OnComplete, which runs the callback
 * and clears the flag. DetermineMoveTarget copies only the axes selected by MoveAxis and keeps the
 * others from the parent's current position.
 */
using UnityEngine;
using System;

namespace Map.CameraBehaviours
{
  /// <summary>
  /// Abstract class for teleporting the camera around the Active surface.
  /// </summary>
  public abstract class AbstractCameraTeleporter : MonoBehaviour
  {
    public bool IsTeleporting { get; protected set; }

    public CameraTeleportSettings CameraTeleportSettings;
    public CameraMoveAxis MoveAxis;

    public void GoTo(CameraTeleportParams teleportParams)
    {
      if (teleportParams == null)
      {
        return;
      }

      // Set before dispatch because GoToInstant can complete synchronously and clear the flag
      // before GoTo returns.
      IsTeleporting = true;
      switch (teleportParams.TeleportType)
      {
        case CameraTeleportType.Lerp:
          GoToLerp(teleportParams.TeleportTarget, teleportParams.OnCompleteCallback);
          break;
        case CameraTeleportType.Instant:
          GoToInstant(teleportParams.TeleportTarget, teleportParams.OnCompleteCallback);
          break;
        default:
          IsTeleporting = false;
          // The flag is reset so an unknown teleport type does not leave the teleporter stuck as
          // busy.
          throw new ArgumentOutOfRangeException();
      }
    }

    protected abstract void GoToLerp(Vector3 vec, Action onCompleteCallback);
    protected abstract void GoToInstant(Vector3 vec, Action onCompleteCallback);

    public void Reset()
    {
      IsTeleporting = false;
    }

    /// <summary>
    /// The callback runs while IsTeleporting is still true, and the flag is cleared only after it
    /// returns.
    /// </summary>
    protected void OnComplete(Action callback)
    {
      if (callback == null)
      {
        IsTeleporting = false;
        return;
      }

      callback();
      IsTeleporting = false;
    }

    /// <summary>
    /// Starts from the parent's current position and overwrites only the chosen axes. With parent
    /// at (1,2,3), target (7,8,9) and MoveAxis XZ, the result is (7,2,9).
    /// </summary>
    protected Vector3 DetermineMoveTarget(Vector3 vec)
    {
      var resultPosition = transform.parent.position;
      switch (MoveAxis)
      {
        case CameraMoveAxis.X:
          resultPosition.x = vec.x;
          break;
        case CameraMoveAxis.Y:
          resultPosition.y = vec.y;
          break;
        case CameraMoveAxis.Z:
          resultPosition.z = vec.z;
          break;
        case CameraMoveAxis.XY:
          resultPosition.x = vec.x;
          resultPosition.y = vec.y;
          break;
        case CameraMoveAxis.XZ:
          resultPosition.x = vec.x;
          resultPosition.z = vec.z;
          break;
        case CameraMoveAxis.YZ:
          resultPosition.y = vec.y;
          resultPosition.z = vec.z;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return resultPosition;
    }
  }
}
