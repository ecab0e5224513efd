/*
 * Moves the parent transform to the teleport target. A lerp request shorter than 0.33 units snaps
 * at once. Longer moves tween with DOTween over a duration taken from CameraTeleportSettings.
 * Instant requests always snap, and every path ends through OnComplete so IsTeleporting is
 * cleared.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Map.CameraBehaviours
{
    /// <summary>
    /// Simple teleporter that uses basic lerp for moving the camera around the Active surface.
    /// </summary>
    public class BaseCameraTeleporter : AbstractCameraTeleporter
    {
        protected override void GoToLerp(Vector3 vec, Action onCompleteCallback)
        {
          var resultPosition = DetermineMoveTarget(vec);

          var moveDistance = Vector3.Distance(resultPosition, transform.parent.position);
          // Very short moves skip the tween and complete at once, as an instant move does.
          if (moveDistance < 0.33f)
          {
            transform.parent.position = resultPosition;
            OnComplete(onCompleteCallback);
          }
          else
          {
            // The duration comes from the settings curve. With MaxDistance 10, a move of 5 units
            // takes SpeedCurve(0.5) * TeleportDuration.
            var duration = CameraTeleportSettings.GetRangeDuration(moveDistance);
						
            var seq = DOTween.Sequence();
            seq.Append(transform.parent.DOMove(resultPosition, duration).OnComplete(() =>
              {
                OnComplete(onCompleteCallback);
              }));
            seq.Play();
          }
        }

        protected override void GoToInstant(Vector3 vec, Action onCompleteCallback)
        {
          transform.parent.position = DetermineMoveTarget(vec);
          OnComplete(onCompleteCallback);
        }
    }
}
