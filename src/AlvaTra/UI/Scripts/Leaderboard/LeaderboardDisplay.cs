/*
 * Base types for leaderboard screens. LeaderboardDisplay holds a row prefab and a virtual list
 * that each subclass fills from a LeaderboardView in Populate, and it can sort the view's entries
 * by rank with a shared comparer. LeaderboardEntryDisplay is the per-row view. Its Set creates the
 * rank badge under _RankGroup on first use, so a subclass must call base.Set before it touches
 * _RankDisplay. SetOnClick adds listeners to the row button, and OnDestroy removes all of them.
 */
using System.Collections.Generic;
using ServerData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Validation;
using VirtualList;

namespace AlvaTra.UI.Scripts.Leaderboard {
    public abstract class LeaderboardDisplay<T> : MonoBehaviour where T : LeaderboardEntry, new() {
        public GameObject leaderboardEntryPrefab;

        [Required(1, "LeaderboardDisplay requires a virtual list to be assigned.", false, false)]
        public AbstractVirtualList _VirtualList;

        public abstract void Populate(LeaderboardView<T> leaderboardView);

        /// <summary>
        /// Sorts the view's leaderboard list in place, by rank ascending. A null view returns with
        /// nothing changed.
        /// </summary>
        protected void SortLeaderboardEntries(LeaderboardView<T> leaderboardView) {
            if (leaderboardView == null) {
                return;
            }

            leaderboardView.leaderboard.Sort(comparer);
        }

        /// <summary>
        /// A single comparer, created with the display, serves every sort call.
        /// </summary>
        protected LeaderboardEntryComparer comparer = new LeaderboardEntryComparer();

        /// <summary>
        /// Orders by rank ascending, so rank 1 comes first: Compare(rank 1, rank 3) returns
        /// 1.CompareTo(3), which is negative.
        /// </summary>
        public class LeaderboardEntryComparer : IComparer<T> {
            public int Compare(T x, T y) {
                return x.rank.CompareTo(y.rank);
            }
        }
    }

    public abstract class LeaderboardEntryDisplay<T> : MonoBehaviour, IViewFor<T> where T : LeaderboardEntry, new() {
        public TMPro.TextMeshProUGUI _Name;

        public TMPro.TextMeshProUGUI _Value;

        public Transform _RankGroup;

        public Button _LeaderboardButton;

        public GameObject _RankPrefab;

        protected LeaderboardEntryRankDisplay _RankDisplay;

        /// <summary>
        /// Each SetOnClick call adds another listener and never removes earlier ones, so this is
        /// the only place the button's listeners are cleared. RemoveAllListeners also drops
        /// listeners that were added outside this class.
        /// </summary>
        protected virtual void OnDestroy() {
            if (!ReferenceEquals(_LeaderboardButton, null)) {
                _LeaderboardButton.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// The rank badge is built once per row and reused on later Set calls. ReferenceEquals
        /// tests only for a real null, not for a destroyed Unity object. SetParent with false keeps
        /// the badge's local layout instead of its world position.
        /// </summary>
        public virtual void Set(T leaderboardEntry) {
            if (ReferenceEquals(_RankDisplay, null)) {
                _RankDisplay = Instantiate(_RankPrefab).GetComponent<LeaderboardEntryRankDisplay>();
                _RankDisplay.transform.SetParent(_RankGroup, false);
            }
        }

        public void SetOnClick(UnityAction onClickAction) {
            if (!ReferenceEquals(_LeaderboardButton, null)) {
                _LeaderboardButton.onClick.AddListener(onClickAction);
            }
        }
    }
}
