/*
 * Wraps the landmark list for deserialization with an id lookup, and defines the landmark
 * leaderboard entry type.
 */
using System.Collections.Generic;
using static JsonSerializable;

namespace ServerData.Landmark
{
    public class Landmarks : ISerializable
    {
        public List<Landmark> landmarks;
        
        public Landmarks()
        {
            // Starts empty so FindById works before any deserialization.
            landmarks = new List<Landmark>();
        }

        public void Serialize( IStreamSerializer s )
        {
            s.SerializeList( "landmarks", ref landmarks );
        }

        /// <summary>
        /// Linear scan that returns the first landmark with that id, or null.
        /// </summary>
        public Landmark FindById( int id )
        {
            for (int i = 0; i < landmarks.Count; i++)
            {
                if (landmarks[i].id == id)
                    return landmarks[i];
            }
            return null;
        }
    }

    public class LandmarkLBEntry : LeaderboardEntry
    {
        public string name;
        public string guildAbbreviation;

        public override void Serialize( IStreamSerializer s )
        {
            // The base rank, value and identifier are read first, then the landmark name and guild
            // abbreviation.
            base.Serialize(s);
            s.Serialize("name", ref name);
            s.Serialize("guild_abbreviation", ref guildAbbreviation);
        }
    };
}
