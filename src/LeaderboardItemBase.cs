using UnityEngine;

/// <summary>
/// Common type for leaderboard rows. Init returns the row itself so calls can be chained.
/// </summary>
public abstract class LeaderboardItemBase : MonoBehaviour
{
    public abstract LeaderboardItemBase Init(string place, string userName, string score, bool myPlace = false);
}
