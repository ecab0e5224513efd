/*
 * Shows a leaderboard rank as text. Ranks that fall within the Ranks sprite array also get a
 * matching badge and the ranked text style; all other ranks get the plain style with no badge.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntryRankDisplay : MonoBehaviour {
    [Header("Prefab Hookup")]
    public Image RankImage;

    public TextMeshProUGUI RankNumberText;

    public TextStylerTWD TextStyler;

    public Sprite[] Ranks;

    [Space]
    [Header("Styling")]
    public TextStylerTWD.StyleType RankedStyle;

    public TextStylerTWD.StyleType NonRankedStyle;

    public void SetRank(int rank) {
        // With 3 sprites, ranks 1 to 3 count as ranked and rank 4 does not. A rank of 0 or less
        // also passes this test, but then no index matches in the loop below, so the image keeps
        // its earlier sprite.
        var ranked = rank - 1 < Ranks.Length;
        RankNumberText.text = rank.ToString();
        TextStyler.SetStyle(ranked ? RankedStyle : NonRankedStyle, null);
        RankImage.gameObject.SetActive(ranked);
        if (!ranked) {
            return;
        }

        // The loop selects Ranks[rank-1]. If that slot is null, the image keeps the sprite it had
        // before.
        for (int num = 0; num < Ranks.Length; num++) {
            if (num != rank - 1 || ReferenceEquals(Ranks[num], null)) {
                continue;
            }

            RankImage.sprite = Ranks[num];
            break;
        }
    }
}
