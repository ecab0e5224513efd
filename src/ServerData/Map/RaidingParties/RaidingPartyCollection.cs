using System.Collections.Generic;

namespace ServerData.Map.RaidingParties
{
    /// <summary>
    /// This collection represent all the raiding parties sent to a specific tile.
    /// Allows grouped data access to raiding party information on a single tile.
    /// </summary>
    public class RaidingPartyCollection
      : ClassPool<RaidingPartyCollection>
    {
      /// <summary>
      /// Holds at most one entry per party Id, because AddRaidingParty replaces an entry whose Id
      /// matches instead of appending it.
      /// </summary>
      private readonly List<IRaidingParty> RaidingParties = new List<IRaidingParty>();

      public RaidingPartyCollection()
      {
      }
      
      public List<IRaidingParty> Collection
      {
            get
            {
                return RaidingParties;
            }
      }
      
      public bool HasRaidingParties { get { return RaidingParties.Count > 0; } }

      public int GetNumberOfRaidingPartiesInState(RaidingPartyState state)
      {
          int numParties = 0;
          for (int i = 0; i < RaidingParties.Count; i++)
          {
              IRaidingParty raidingParty = RaidingParties[i];
              if (raidingParty.State == state)
              {
                  ++numParties;
              }
          }
          return numParties;
      }

      /// <summary>
      /// Returns the first party that is both scavenging and of Raiding type, or null when none is.
      /// </summary>
      public IRaidingParty GetScavengingParty()
      {
          for (int i = 0; i < RaidingParties.Count; i++)
          {
              IRaidingParty raidingParty = RaidingParties[i];
              if (raidingParty.IsScavenging && raidingParty.IsRaiding) 
              {
                  return raidingParty;
              }
          }
          return null;
      }

      /// <summary>
      /// True for any scavenging party, whatever its type, so it can be true while
      /// GetScavengingParty returns null.
      /// </summary>
      public bool IsBeingScavenged
      {
          get
          {
              for (int i = 0; i < RaidingParties.Count; i++)
              {
                  IRaidingParty raidingParty = RaidingParties[i];
                  if (raidingParty.IsScavenging)
                  {
                    return true;
                  }
              }
              return false;
          }
      }

      /// <summary>
      /// Returns the ID of an occupying character that's still scavenging this node.
      /// </summary>
      public int GetOccupiedCharacterId()
      {
          // Uses the same scavenging-and-raiding test as GetScavengingParty, so both pick the same
          // party; -1 means no such party.
          for (int i = 0; i < RaidingParties.Count; i++)
          {
              IRaidingParty raidingParty = RaidingParties[i];
              if (raidingParty.IsScavenging && raidingParty.IsRaiding)
              {
                  return raidingParty.CharacterID;
              }
          }
          return -1;
      }

      /// <summary>
      /// Add a raiding party to the collection updating the existing raid if already present.
      /// </summary>
      public void AddRaidingParty(IRaidingParty raidingParty)
      {
          // A linear scan keeps the Id unique; an incoming copy replaces the stored one in place
          // and keeps its position in the list.
          for (int i = 0; i < RaidingParties.Count; i++)
          {
              if (RaidingParties[i].Id == raidingParty.Id)
              {
                  RaidingParties[i] = raidingParty;
                  return;
              }
          }
          RaidingParties.Add(raidingParty);
      }

      /// <summary>
      /// Removes the raiding party from the collection if it's present.
      /// </summary>
      public void RemoveRaidingParty(IRaidingParty raidingParty)
      {
          // Removal goes by reference equality, not by Id, so a different object carrying the same
          // Id is left in place.
          RaidingParties.Remove(raidingParty);
      }
      /// <summary>
      /// The number of enemy raiding parties in the specified state.
      /// </summary>
      /// <param name="playerId"> The id of the player that would consider these parties as enemies </param>
      /// <param name="state"> The state of the raids. See RaidingPartyState enum</param>
      /// <returns> The number of hostile raiding parties in the specified state. </returns>
      public int GetNumberOfEnemyRaidingPartiesInState(int playerId, RaidingPartyState state)
      {
        int numParties = 0;
        for (int i = 0; i < RaidingParties.Count; i++)
        {
            IRaidingParty raidingParty = RaidingParties[i];
            // A party counts as an enemy only when it is aggressive and belongs to a character
            // other than the given player.
            if ( raidingParty.State == state && raidingParty.CharacterID != playerId && raidingParty.IsAggressive)
            {
                ++numParties;
            }
        }
        return numParties;
      }

      /// <summary>
      /// Cleared on recycle so a pooled collection spawned later starts empty.
      /// </summary>
      public override void OnRecycle()
      {
        RaidingParties.Clear();
      }
    }
}
