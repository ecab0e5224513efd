/*
 * Fills the guild power leaderboard. The entries go into a virtual list built from the entry
 * prefab, and a separate pinned row shows the view's outlier entry for the player's guild.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using ServerData;
using ServerData.Power;
using UnityEngine;
using Validation;
using VirtualList;

/// <summary>
/// Leaderboard display for the Community Power leaderboard.
/// </summary>
public class CommunityPowerLeaderboardDisplay : LeaderboardDisplay<GuildLBEntry>
{
    [Required(ValidationCheck.DeepCheck, "CommunityPowerLeaderboardDisplay requires a CommunityPowerLeaderboardEntryDisplay prefab assigned for the player.")]
    public CommunityPowerLeaderboardEntryDisplay _PlayerLeaderboardEntry;

    public override void Populate(LeaderboardView<GuildLBEntry> leaderboardView)
    {
        // The source pairs leaderboardView.leaderboard with leaderboardEntryPrefab, and the
        // virtual list uses it to build its rows.
        SimpleSourceWithPrefab<GuildLBEntry, CommunityPowerLeaderboardEntryDisplay> source = new SimpleSourceWithPrefab<GuildLBEntry, CommunityPowerLeaderboardEntryDisplay>(leaderboardView.leaderboard, leaderboardEntryPrefab);

        _VirtualList.SetSource(source);

        // Set the player entry display
        if (Account.Instance.InGuild() && leaderboardView.outlier != null)
        {
            // The pinned row appears only when the account is in a guild and the view carries an
            // outlier. Otherwise it is hidden, so a row from an earlier Populate does not stay on
            // screen.
            _PlayerLeaderboardEntry.gameObject.SetActive(true);
            _PlayerLeaderboardEntry.Set(leaderboardView.outlier);
        }
        else
        {
            _PlayerLeaderboardEntry.gameObject.SetActive(false);
        }
    }
}
