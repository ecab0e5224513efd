/*
 * Defines power leaderboard entries: a shared name and guild abbreviation, with player rows adding
 * a guild name and avatar and guild rows adding nothing.
 */
using static JsonSerializable;

namespace ServerData.Power
{
    public abstract class PowerLBEntry : LeaderboardEntry
    {
        public string name;
        public string guildAbbreviation;
        
        public override void Serialize( IStreamSerializer s )
        {
            base.Serialize(s);
            s.Serialize("name", ref name);
            s.Serialize("guild_abbreviation", ref guildAbbreviation);
        }
    };

    public class PlayerLBEntry : PowerLBEntry
    {
        public int avatar;
        public string guildName;
        public ImageRef avatarImageRef;

        public override void Serialize( IStreamSerializer s )
        {
            base.Serialize(s);
            s.Serialize("guild_name", ref guildName);
            // The avatar image reference is rebuilt through AvatarUtility only when this call
            // returns true; otherwise it keeps its previous value.
            if( s.Serialize("avatar", ref avatar) )
            {
                avatarImageRef = AvatarUtility.ImageRef(avatar);
            }
        }
    };


    public class GuildLBEntry : PowerLBEntry
    {
        // No new data atm, we can just re-use the base data
    };
}
