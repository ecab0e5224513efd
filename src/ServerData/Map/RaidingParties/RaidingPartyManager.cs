using System.Collections.Generic;
using static JsonSerializable;
using ServerData.Map.Tiles;
using static VirtualizeScene;

namespace ServerData.Map.RaidingParties
{
    /// <summary>
    /// Keeps track of raiding party at different nodes.
    /// Provides notifications when something has changed.
    /// </summary>
    public class RaidingPartyManager : SingletonMonoBehaviour<RaidingPartyManager, DontCreateOnRequest>
    {
        public delegate void RaidingPartyChangedHander(RaidingPartyData raidingParty);

        /// <summary>
        /// UpdateRaidingParty raises Updated for active parties and Unloaded for inactive ones;
        /// RaidingPartyLoaded is never raised here.
        /// </summary>
        public RaidingPartyChangedHander RaidingPartyUpdated;
        public RaidingPartyChangedHander RaidingPartyLoaded;
        public RaidingPartyChangedHander RaidingPartyUnloaded;

        public List<RaidingPartyData> SerializedRaidingParties = new List<RaidingPartyData>();

        private Stack<RaidingPartyData> UnloadParties = new Stack<RaidingPartyData>();

        // <summary> The dictionary that stores all the IRaidingPartyCollections whose raiding parties are active and moving.</summary>
        public Dictionary<WorldTile, RaidingPartyCollection> ActiveRaidingParties = new Dictionary<WorldTile, RaidingPartyCollection>();

        public void SerializeRaidingParties(IStreamSerializer s)
        {
            // Only parties flagged dirty by this pass of serialization are pushed on, so unchanged
            // list entries raise no events.
            if (s.SerializeList("public_raiding_parties", ref SerializedRaidingParties))
            {
                foreach (RaidingPartyData raidingParty in SerializedRaidingParties)
                {
                    if (raidingParty.IsDirty)
                    {
                        raidingParty.IsDirty = false;
                        UpdateRaidingParty(raidingParty);
                    }
                }
            }
        }

        public void DeleteRaidingParty(RaidingPartyData raidingParty)
        {
            // Relies on AfterDelete having set the state to complete, which makes the update
            // remove the party.
            UpdateRaidingParty(raidingParty);
        }

        /// <summary>
        /// Updates the dictionary of active raiding parties depending on their state.
        /// </summary>
        /// <param name="raidingParty">The raiding party that we want to update into the collection</param>
        /// <param name="tile">The tile we are focusing on for the collection</param>
        public void UpdateCollection(RaidingPartyData raidingParty, WorldTile tile)
        {
            RaidingPartyCollection collection;
            if (ActiveRaidingParties.TryGetValue(tile, out collection))
            {
                // collection exists, update it
                if (raidingParty.IsActive)
                {
                    collection.AddRaidingParty(raidingParty);
                }
                else
                {
                    collection.RemoveRaidingParty(raidingParty);
                    if (!collection.HasRaidingParties)
                    {
                        // An empty collection is removed and returned to the pool, so any
                        // reference still held to it may later be reused for another tile.
                        ActiveRaidingParties.Remove(tile);
                        // Recycle runs after the Remove so the dictionary never holds a pooled
                        // collection.
                        collection.Recycle();
                    }
                }
            }
            else if (raidingParty.IsActive)
            {
                //create collection and add new raiding party
                collection = ClassPool<RaidingPartyCollection>.Spawn();
                collection.AddRaidingParty(raidingParty);
                // A collection is created only for an active party, so inactive parties never
                // create empty entries.
                ActiveRaidingParties.Add(tile, collection);
            }
        }

        // Updates all the possible collections a raiding party can influence when updated.
        private void UpdateRaidingParty(RaidingPartyData raidingParty)
        {
            UpdateCollection(raidingParty, raidingParty.TargetTile);
            if (raidingParty.IsActive && RaidingPartyUpdated != null)
            {
                RaidingPartyUpdated(raidingParty);
            }
            else if (RaidingPartyUnloaded != null)
            {
                RaidingPartyUnloaded(raidingParty);
            }
        }

        /// <summary>
        /// Returns the collection of raiding parties at a specific tile
        /// </summary>
        public RaidingPartyCollection GetRaidingPartyCollectionAtTile(WorldTile tile)
        {
            RaidingPartyCollection collection;
            if (ActiveRaidingParties.TryGetValue(tile, out collection))
            {
                return collection;
            }
            return null;
        }

        /// <summary>
        /// Remove any raiding parties that are no longer in the bounds provided.
        /// </summary>
        public void CullMapForAOIBounds(IntVector4 bounds)
        {
            // Check for raiding parties that are out of bounds
            foreach (RaidingPartyData raidingParty in SerializedRaidingParties)
            {
                if (!raidingParty.SourceOrTargetInBounds(bounds))
                {
                    // Parties are gathered in a separate stack first, because removing items from
                    // the list while iterating over it would throw.
                    UnloadParties.Push(raidingParty);
                }
            }

            // Actually remove unloaded raiding parties
            while (UnloadParties.Count > 0)
            {
                RaidingPartyData raidingData = UnloadParties.Pop();
                SerializedRaidingParties.Remove(raidingData);

                RaidingPartyCollection raidingDataCollection = GetRaidingPartyCollectionAtTile(raidingData.TargetTile);
                if (raidingDataCollection != null)
                {
                  // Unlike UpdateCollection, this leaves an emptied collection in the dictionary
                  // and does not recycle it.
                  raidingDataCollection.RemoveRaidingParty(raidingData);
                }


                if (RaidingPartyUnloaded != null)
                {
                    RaidingPartyUnloaded(raidingData);
                }
            }
        }
    }
}
