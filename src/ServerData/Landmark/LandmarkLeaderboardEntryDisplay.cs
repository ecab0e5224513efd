/*
 * Fills one landmark leaderboard row: rank badge, value, and the guild name decorated with its
 * abbreviation by GuildUtility. The row whose identifier equals the account's guild ID gets
 * _PlayerColor, and every other row gets _OtherPlayerColor. base.Set runs first so that the rank
 * badge exists before SetRank is called.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using TalreRia.Guilds;
using ServerData.Landmark;
using UnityEngine;
using UnityEngine.UI;
using VirtualList;

namespace ServerData.Landmark {
    public class LandmarkLeaderboardEntryDisplay : LeaderboardEntryDisplay<LandmarkLBEntry>, IViewFor<LandmarkLBEntry> {
        public Image _BackgroundImage;

        [Header("Background Styling")]
        [Space]
        public Color _PlayerColor;

        public Color _OtherPlayerColor;

        public override void Set(LandmarkLBEntry leaderboardEntry) {
            base.Set(leaderboardEntry);
            _RankDisplay.SetRank(leaderboardEntry.rank);
            _Value.text = leaderboardEntry.value.ToString();
            _Name.text = GuildUtility.DecorateNameWithAbbr(leaderboardEntry.guildAbbreviation, leaderboardEntry.name);
            _BackgroundImage.color = Account.Instance.guildInfo.guildID != leaderboardEntry.identifier ? _OtherPlayerColor : _PlayerColor;
        }
    }
}
