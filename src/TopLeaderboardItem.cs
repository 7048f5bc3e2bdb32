using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A top-of-board leaderboard row that shows only the name and score; it ignores the place and
/// own-row flag.
/// </summary>
public class TopLeaderboardItem : LeaderboardItemBase
{
    #region Inspector fields

    [SerializeField] private Text _userName;
    [SerializeField] private Text _score;

    #endregion

    public override LeaderboardItemBase Init(string place, string userName, string score, bool myPlace = false)
    {
        _userName.text = userName;
        _score.text = score;

        return this;
    }
}
