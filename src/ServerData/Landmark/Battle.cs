/*
 * Holds a landmark battle's start and end timestamps and derives its phase from whether each is
 * defined, incomplete or complete.
 */
using static JsonSerializable;

namespace ServerData.Landmark
{
    public class Battle : ISerializable
    {
        public Timestamp startAt;
        public Timestamp endAt;

        /// <summary>
        /// An undefined start means there is no battle at all.
        /// </summary>
        public bool IsNull { get { return !startAt.IsDefined; } }
        public bool IsInfested { get { return startAt.IsIncomplete; } }
        public bool IsContested { get { return startAt.IsComplete && endAt.IsIncomplete; } }
        public bool IsOutOfDate { get { return endAt.IsComplete; } }

        public void Serialize( IStreamSerializer s )
        {
            s.SerializeTimestamp("start_at", ref startAt);
            s.SerializeTimestamp("end_at", ref endAt);
        }
    }
}
