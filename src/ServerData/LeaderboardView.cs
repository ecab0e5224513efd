/*
 * Defines the shared leaderboard entry fields and a typed page of entries. Each board subclasses
 * LeaderboardEntry and overrides Serialize, calling the base first.
 */
using System.Collections.Generic;
using static JsonSerializable;

namespace ServerData
{
    public abstract class LeaderboardEntry : ISerializable
    {
        public int rank;
        public int value;
        public long identifier;

        public virtual void Serialize( IStreamSerializer s )
        {
            s.Serialize( "rank", ref rank );
            s.Serialize( "value", ref value );
            s.Serialize( "identifier", ref identifier );
        }
    }

    public class LeaderboardView<T> : ISerializable where T : LeaderboardEntry, new()
    {
        public string lbid;
        public int size;
        public List<T> leaderboard;
        /// <summary>
        /// A single extra entry kept apart from the leaderboard list and read under the outlier
        /// key.
        /// </summary>
        public T outlier;

        public virtual void Serialize( IStreamSerializer s )
        {
            s.Serialize( "lbid", ref lbid );
            s.Serialize( "size", ref size );
            s.SerializeList( "leaderboard", ref leaderboard );
            s.Serialize( "outlier", ref outlier );
        }
    }
}
