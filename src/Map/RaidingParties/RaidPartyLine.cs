/*
 * Draws one raid party's march as a two-point line raised slightly above its source and target
 * tiles, coloured by whose party it is, and drives the moving icon along it. While the party is
 * outbound or inbound the line is shown, and a timer hides it one second after the state's end
 * time. Any other state hides it at once.
 */
using System.Collections;
using Map.Nodes;
using ServerData.Map.RaidingParties;
using UnityEngine;

namespace Map.RaidingParties
{
    public class RaidPartyLine : MonoBehaviour
    {
        public LineRenderer Line;
        public Material PlayerLineMaterial;
        public Material GuildMemberLineMaterial;
        public Material EnemyLineMaterial;
        public RaidingPartyIcon Icon;

        private float DisapperDelay = 1f;
        private Vector3 TileOffset = new Vector3(0, 0.2f, 0);

        public void ShowRaidLine(RaidingPartyData raidingParty)
        {
            switch (raidingParty.State)
            {
                case RaidingPartyState.outbound:
                case RaidingPartyState.inbound:
                    PositionLine(raidingParty);
                    ChooseLineMaterial(raidingParty);

                    Icon.Show(raidingParty);

                    gameObject.SetActive(true);

                    // Cancels an earlier timer so it cannot hide a line that has just been
                    // refreshed; the object is activated first because a coroutine cannot start on
                    // an inactive object.
                    StopAllCoroutines();
                    // At 100 s of real time with the state ending in 30 s, the line hides once
                    // real time passes 131 s.
                    StartCoroutine(HideLineAfterTimestamp(Time.realtimeSinceStartup + raidingParty.StateEndTime.SecondsFromNow + DisapperDelay));
                    break;
                default:
                    Icon.Hide();
                    gameObject.SetActive(false);
                    break;
            }
        }

        public void Hide()
        {
            Icon.Hide();
            gameObject.SetActive(false);
        }

        private void ChooseLineMaterial(RaidingPartyData raidingParty)
        {
            // The player's own parties take precedence over guild members, and anything else uses
            // the enemy material.
            if (raidingParty.IsPlayer)
            {
                Line.sharedMaterial = PlayerLineMaterial;
            }
            else if (raidingParty.IsGuildMember)
            {
                Line.sharedMaterial = GuildMemberLineMaterial;
            }
            else
            {
                Line.sharedMaterial = EnemyLineMaterial;
            }
        }

        private void PositionLine(RaidingPartyData raidingParty)
        {
            Vector3 sourcePosition = raidingParty.SourceTile.ToWorldPositionCentered();
            Vector3 targetPosition = raidingParty.TargetTile.ToWorldPositionCentered();

            transform.position = raidingParty.SourceTile.ToWorldPositionCentered() + TileOffset;
            Line.SetPosition(0, sourcePosition + TileOffset);
            Line.SetPosition(1, targetPosition + TileOffset);
        }

        private IEnumerator HideLineAfterTimestamp(float timeStamp)
        {
            yield return new WaitWhile(() => Time.realtimeSinceStartup < timeStamp);
            Hide();
        }
    }
}
