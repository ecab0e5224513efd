/*
 * Bundles what is known about one world tile: its node, the character occupying it and the
 * raiding-party collection targeting it. It answers occupancy, scavenging and protection questions
 * from these. Instances are pooled and filled by TileDataManager, and each query handles null
 * members by returning 0, -1, false or a default Timestamp.
 */
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;

namespace ServerData.Map.Tiles
{
    public class TileData : ClassPool<TileData>, ITileData
    {
        public INodeData Node { get; set; }

        public CharacterData OccupyingCharacter { get; set; }

        public RaidingPartyCollection RaidingParties { get; set; }

        /// <summary>
        /// The raiding-party collection comes from RaidingPartyManager's dictionary, so it is only
        /// dereferenced here, not recycled.
        /// </summary>
        public override void OnRecycle()
        {
            Node = null;
            OccupyingCharacter = null;
            RaidingParties = null;
        }

        /// <summary>
        /// Returns the number of raiding parties that are outbound to this location.
        /// </summary>
        public int GetNumberOfIncomingRaidingParties()
        {
          if (RaidingParties == null)
          {
            return 0;
          }
          return RaidingParties.GetNumberOfRaidingPartiesInState(RaidingPartyState.outbound);
        }

        /// <summary>
        /// Returns the number of enemy raiding parties that are outbound to this location.
        /// </summary>
        public int GetNumberOfEnemyIncomingRaidingParties()
        {
          if (RaidingParties == null || OccupyingCharacter == null)
          {
            return 0;
          }
          // Counts only aggressive outbound parties not owned by the occupier. For example, with
          // occupier 42 and aggressive outbound parties from 42 and 7, the result is 1.
          return RaidingParties.GetNumberOfEnemyRaidingPartiesInState(OccupyingCharacter.Id, RaidingPartyState.outbound);
        }

        /// <summary>
        /// The id is resolved in priority order: the occupying character, then a character node's
        /// owner, then a raiding character scavenging here, else -1. TileDataManager relies on this
        /// order while OccupyingCharacter is still unset.
        /// </summary>
        public int GetOccupantCharacterId
        {
            get
            {
                if (OccupyingCharacter != null)
                {
                    return OccupyingCharacter.Id;
                }

                CharacterNode characterNode = Node as CharacterNode;
                if (characterNode != null)
                {
                  return characterNode.CharacterId;
                }

                if (RaidingParties != null)
                {
                    // This returns -1 when no party is both raiding and scavenging.
                    return RaidingParties.GetOccupiedCharacterId();
                }

                return -1;
            }
        }

        public bool IsBeingScavenged
        {
          get
          {
              if (RaidingParties != null)
              {
                  return RaidingParties.IsBeingScavenged;
              }
              return false;
          }
        }

        public bool IsOccupiedByPlayer
        {
            get { return OccupyingCharacter != null && OccupyingCharacter.IsPlayer; }
        }

        public bool IsOccupiedByGuildmate
        {
            get { return OccupyingCharacter != null && OccupyingCharacter.IsGuildmate; }
        }

        public bool IsOccupied
        {
            get { return OccupyingCharacter != null; }
        }

        public bool HasRaidingParties
        {
            // The collection can be emptied by culling while still referenced here, so the count
            // is checked rather than just non-null.
            get { return RaidingParties != null && RaidingParties.Collection.Count > 0; }
        }

        public bool IsProtected
        {
            get
            {
                CharacterNode characterNode = Node as CharacterNode;
                if (characterNode != null)
                {
                    return characterNode.IsProtected;
                }
                return false;
            }
        }

        public Timestamp ProtectedUntil
        {
            get
            {
                CharacterNode characterNode = Node as CharacterNode;
                if (characterNode != null)
                {
                    return characterNode.ProtectedUntil;
                }
                // Tiles without a character node report a default Timestamp.
                return new Timestamp();
            }
        }
    }
}
