/*
 * Keeps one pooled RaidPartyLine for each marching raid party, keyed by party Id, in response to
 * RaidingPartyManager's load, update and unload events. A load is handled as an update, so a party
 * that is already marching when it arrives gets its line at once. Lines that leave the map are
 * hidden, removed from the dictionary and recycled to HidePool.
 */
using System.Collections.Generic;
using ServerData.Map.RaidingParties;
using UnityEngine;

namespace Map.RaidingParties
{
    public class RaidingPartyLinesManager : MonoBehaviour
    {
        public RaidingPartyManager RaidingPartyManager;
        public RaidPartyLine RaidingPartyLinePrefab;

        private Dictionary<int, RaidPartyLine> ActiveRaidLines = new Dictionary<int, RaidPartyLine>();

        private void OnEnable()
        {
            RaidingPartyManager.RaidingPartyLoaded += OnRaidingPartyLoaded;
            RaidingPartyManager.RaidingPartyUpdated += OnRaidingPartyUpdated;
            RaidingPartyManager.RaidingPartyUnloaded += OnRaidingPartyUnloaded;
        }

        private void OnDisable()
        {
            RaidingPartyManager.RaidingPartyLoaded -= OnRaidingPartyLoaded;
            RaidingPartyManager.RaidingPartyUpdated -= OnRaidingPartyUpdated;
            RaidingPartyManager.RaidingPartyUnloaded -= OnRaidingPartyUnloaded;
        }

        private void OnRaidingPartyLoaded(RaidingPartyData raidingParty)
        {
            OnRaidingPartyUpdated(raidingParty);
        }

        private void OnRaidingPartyUpdated(RaidingPartyData raidingParty)
        {
            RaidPartyLine raidPartyLine;
            if (ActiveRaidLines.TryGetValue(raidingParty.Id, out raidPartyLine))
            {
                // An existing line is refreshed while the party still marches; otherwise it is
                // hidden and returned to the pool, so the Id can get a new line later.
                if (raidingParty.IsMarching)
                {
                    raidPartyLine.ShowRaidLine(raidingParty);
                }
                else
                {
                    raidPartyLine.Hide();
                    ActiveRaidLines.Remove(raidingParty.Id);
                    SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Recycle(raidPartyLine.gameObject);
                }
            }
            else
            {
                // A party that is not marching and has no line is ignored.
                if (raidingParty.IsMarching)
                {
                    // Lines are spawned from HidePool and go back to it through Recycle on both
                    // the update path and the unload path.
                    var newRaidPartyLine = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn(RaidingPartyLinePrefab.gameObject).GetComponent<RaidPartyLine>();
                    ActiveRaidLines.Add(raidingParty.Id, newRaidPartyLine);

                    newRaidPartyLine.ShowRaidLine(raidingParty);
                }
            }
        }

        private void OnRaidingPartyUnloaded(RaidingPartyData raidingParty)
        {
            RaidPartyLine raidPartyLine;
            if (ActiveRaidLines.TryGetValue(raidingParty.Id, out raidPartyLine))
            {
                raidPartyLine.Hide();
                ActiveRaidLines.Remove(raidingParty.Id);
                SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Recycle(raidPartyLine.gameObject);
            }
        }
    }
}
