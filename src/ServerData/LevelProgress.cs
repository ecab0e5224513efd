/*
 * Holds level and experience thresholds from the server and derives the fill state, remaining
 * experience and a progress fraction.
 */
using static JsonSerializable;

namespace ServerData
{
    public class LevelProgress : ISerializable
    {
        public int Level;
        public int MinXp;
        public int Xp;
        public int NextLevelXp;
        public bool LastLevel;

        public virtual void Serialize( IStreamSerializer s )
        {
            s.Serialize( "level", ref Level );
            s.Serialize( "min_xp", ref MinXp );
            s.Serialize( "xp", ref Xp );
            s.Serialize( "next_level_xp", ref NextLevelXp );
            s.Serialize( "last_level", ref LastLevel );
        }

        public bool IsXpFull
        {
            get {
                return Xp >= NextLevelXp;
            }
        }

        public int XpDeficit
        {
            get {
                // Becomes negative once Xp passes NextLevelXp.
                return NextLevelXp - Xp;
            }
        }

        public float Progress
        {
            get {
                // Fraction of the band between MinXp and NextLevelXp: with MinXp 100, NextLevelXp
                // 300 and Xp 150 it gives 50/200 = 0.25. The last level always reads 1.
                return LastLevel ? 1f : ((float)(Xp - MinXp)) / (NextLevelXp - MinXp);
            }
        }
    }
}
