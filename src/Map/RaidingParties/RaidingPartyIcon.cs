/*
 * Moves a sprite from the start tile to the end tile of a raid party's current state, placing it
 * each frame by the share of that state's time that has passed. Outbound parties travel from
 * source to target, and all others travel from target back to source.
 */
using ServerData.Map.RaidingParties;
using static Timestamp;
using UnityEngine;

namespace Map.RaidingParties
{
    public class RaidingPartyIcon : MonoBehaviour
    {
        public SpriteRenderer Sprite;

        private Duration Duration;
        private Vector3 StartPosition;
        private Vector3 EndPosition;
        private Vector3 Offset = new Vector3(0, 0.25f, 0);

        public void Show(IRaidingParty raidingParty)
        {
            Duration = new Duration(raidingParty.StateStartTime, raidingParty.StateEndTime);

            if (raidingParty.IsOutbound)
            {
                StartPosition = raidingParty.SourceTile.ToWorldPositionCentered() + Offset;
                EndPosition = raidingParty.TargetTile.ToWorldPositionCentered() + Offset;
            }
            else
            {
                EndPosition = raidingParty.SourceTile.ToWorldPositionCentered() + Offset;
                StartPosition = raidingParty.TargetTile.ToWorldPositionCentered() + Offset;
            }

            var direction = EndPosition - StartPosition;
            // Lays the sprite flat and turns it about the vertical axis to the travel heading
            // minus 90 degrees.
            transform.rotation = Quaternion.Euler(90, Quaternion.LookRotation(direction).eulerAngles.y - 90, 0);

            if (raidingParty.IsPlayer)
            {
                Sprite.color = UIConfig.UIColor.PrimaryButton;
            }
            else
            {
                Sprite.color = UIConfig.UIColor.SecondaryText;
            }

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            float percentageComplete = Duration.PercentComplete;
            // Past completion the icon stays at the end, and Vector3.Lerp clamps values below zero
            // to the start.
            if (percentageComplete <= 1)
            {
                transform.position = Vector3.Lerp(StartPosition, EndPosition, percentageComplete);
            }
            else
            {
                transform.position = EndPosition;
            }
        }
    }
}
