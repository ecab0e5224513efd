/*
 * Shows a landmark leaderboard by handing the view's entries to the virtual list. A separate
 * pinned row shows the view's outlier entry only when the account is in a guild and the view has
 * an outlier; otherwise that row is hidden.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using ServerData;
using ServerData.Landmark;
using Validation;
using VirtualList;

public class LandmarkLeaderboardDisplay : LeaderboardDisplay<LandmarkLBEntry> {
    [Required(1, "LandmarkLeaderboardDisplay requires a CommunityPowerLeaderboardEntryDisplay prefab assigned for the player.", false, false)]
    public LandmarkLeaderboardEntryDisplay _PlayerLeaderboardEntry;

    public override void Populate(LeaderboardView<LandmarkLBEntry> leaderboardView) {
        // The source creates rows from leaderboardEntryPrefab and keeps the order it is given.
        // Populate does not call SortLeaderboardEntries.
        var source = new SimpleSourceWithPrefab<LandmarkLBEntry, LandmarkLeaderboardEntryDisplay>(leaderboardView.leaderboard, leaderboardEntryPrefab);
        _VirtualList.SetSource(source);
        var guildLB = Account.Instance.InGuild();
        if (guildLB && leaderboardView.outlier != null) {
            _PlayerLeaderboardEntry.gameObject.SetActive(true);
            _PlayerLeaderboardEntry.Set(leaderboardView.outlier);
        } else {
            _PlayerLeaderboardEntry.gameObject.SetActive(false);
        }
    }
}
