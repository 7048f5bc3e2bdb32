/// <summary>
/// Holds a list of name and score entries plus an index.
/// </summary>
public class LeaderboardData
{
    public Item[] scores;
    public int index;

    public class Item
    {
#pragma warning disable 0649
        public string name;
        public int score;
#pragma warning restore 0649
    }
}
