/// <summary>
/// Leaderboard row contract with two Init overloads; the longer one adds a place and a myPlace
/// flag.
/// </summary>
public interface ILeaderboardItem
{
    void Init(string userName, string score);
    void Init(string place, string userName, string score, bool myPlace = false);
}
