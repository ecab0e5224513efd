/*
 * Fills one row of a guild power leaderboard. After the base class applies the entry, it writes
 * the rank, the value and a display name, then tints the background according to whether the entry
 * is the local account's guild.
 */
using ServerData.Power;
using UnityEngine;
using UnityEngine.UI;
using VirtualList;

namespace AlvaTra.UI.Scripts.Leaderboard
{
    /// <summary>
    /// Leaderboard entry display for a Power leaderboard entry.
    /// </summary>
    public class CommunityPowerLeaderboardEntryDisplay : LeaderboardEntryDisplay<GuildLBEntry>, IViewFor<GuildLBEntry>
    {
        public Image _BackgroundImage;

        [Header("Background Styling")]
        [Space]

        public Color _PlayerColor;
        public Color _OtherPlayerColor;

        public override void Set(GuildLBEntry leaderboardEntry)
        {
            base.Set(leaderboardEntry);

            _RankDisplay.SetRank(leaderboardEntry.rank);
            _Value.text = leaderboardEntry.value.ToString();
            // A null or empty abbreviation shows the plain name; otherwise the localized
            // GuildAbbreviationName string combines the abbreviation and the name.
            _Name.text = string.IsNullOrEmpty(leaderboardEntry.guildAbbreviation) ? leaderboardEntry.name : LanguageManager.Get("GuildAbbreviationName", leaderboardEntry.guildAbbreviation, leaderboardEntry.name);

            // The row whose identifier equals the account's guildID gets _PlayerColor, and every
            // other row gets _OtherPlayerColor.
            _BackgroundImage.color = Account.Instance.guildInfo.guildID == leaderboardEntry.identifier ? _PlayerColor : _OtherPlayerColor;
        }
    }
}
