/*
 * Generic leaderboard reply carrying the center flag, offset and a typed view, where T fixes the
 * entry class used for every row.
 */
using static JsonSerializable;
using static NetMsg;

namespace ServerData
{
    public class LeaderboardResponse<T> : ISerializable where T : LeaderboardEntry, new()
    {
        public bool centered;
        public int offset;
        public LeaderboardView<T> view;

        /// <summary>
        /// Deserializes the response into a new instance, for example a
        /// LeaderboardResponse&lt;PlayerLBEntry&gt;.
        /// </summary>
        public static LeaderboardResponse<T> ParseResponse( Response response )
        {
            var result = new LeaderboardResponse<T>();
            response.DeserializeInto( result );
            return result;
        }
        
        public virtual void Serialize( IStreamSerializer s )
        {
            s.Serialize( "center", ref centered );
            s.Serialize( "offset", ref offset );
            s.Serialize( "leaderboard_view", ref view );
        }
    }
}
