/*
 * Fills one player power row from a PlayerLBEntry: avatar, rank badge, power value, name and
 * community label. It tints the background differently when the row belongs to the signed-in
 * account. base.Set runs first so that _RankDisplay exists before SetRank is called.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using ServerData.Power;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvaTra.UI.Scripts.Leaderboard {
    public class PlayerPowerLeaderboardEntryDisplay : LeaderboardEntryDisplay<PlayerLBEntry> {
        public TextMeshProUGUI _CommunityName;

        public Image _BackgroundImage;

        public WebSprite _AvatarWebSprite;

        [Header("Background Styling")]
        [Space]
        public Color _PlayerColor;

        public Color _OtherPlayerColor;

        public override void Set(PlayerLBEntry leaderboardEntry) {
            base.Set(leaderboardEntry);
            _AvatarWebSprite.ImageRef = leaderboardEntry.avatarImageRef;
            _RankDisplay.SetRank(leaderboardEntry.rank);
            _Value.text = leaderboardEntry.value.ToString();
            _Name.text = leaderboardEntry.name;
            // With an abbreviation, the localized "GuildAbbreviationName" format combines the
            // abbreviation and the guild name. With a null or empty abbreviation, the guild name
            // is shown alone.
            _CommunityName.text = string.IsNullOrEmpty(leaderboardEntry.guildAbbreviation) 
                ? leaderboardEntry.guildName 
                : LanguageManager.Get("GuildAbbreviationName", leaderboardEntry.guildAbbreviation, leaderboardEntry.guildName);
            // A row whose identifier equals the account's dbid gets _PlayerColor; every other row
            // gets _OtherPlayerColor.
            _BackgroundImage.color = Account.Instance.dbid != leaderboardEntry.identifier ? _OtherPlayerColor : _PlayerColor;
        }
    }
}
