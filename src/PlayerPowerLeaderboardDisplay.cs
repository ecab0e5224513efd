/*
 * Fills the player power leaderboard's virtual list with one prefab row per entry from the view.
 * It also sets the pinned player row from the view's outlier.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using ServerData;
using ServerData.Power;
using Validation;
using VirtualList;

public class PlayerPowerLeaderboardDisplay : LeaderboardDisplay<PlayerLBEntry> {
    [Required(1, "PlayerPowerLeaderboardDisplay requires a PlayerPowerLeaderboardEntryDisplay prefab assigned for the player.", false, false)]
    public PlayerPowerLeaderboardEntryDisplay _PlayerLeaderboardEntry;

    public override void Populate(LeaderboardView<PlayerLBEntry> leaderboardView) {
        var source = new SimpleSourceWithPrefab<PlayerLBEntry, PlayerPowerLeaderboardEntryDisplay>(leaderboardView.leaderboard, leaderboardEntryPrefab);
        _VirtualList.SetSource(source);
        // The pinned row is set every time and never hidden here; the outlier is passed to Set as
        // it is.
        _PlayerLeaderboardEntry.Set(leaderboardView.outlier);
    }
}
