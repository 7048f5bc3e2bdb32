using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A leaderboard row that fills in place, name and score texts. For the player's own row it uses a
/// dedicated background. Other rows take sprites in turn from a rotation that all instances share.
/// </summary>
public class LeaderboardItem : LeaderboardItemBase
{
    #region Inspector fields

    [SerializeField] private Text _place;
    [SerializeField] private Text _userName;
    [SerializeField] private Text _score;
    [SerializeField] private Image _background;
    [SerializeField] private Sprite[] _backgroundSprites;
    [SerializeField] private Sprite _myBackgroundSprite;

    #endregion

    #region Fields

    /// <summary>
    /// Static, so the alternation carries across every row and every list built during the session.
    /// </summary>
    private static Queue<int> _backgroundIds;

    #endregion

    static LeaderboardItem()
    {
        _backgroundIds = new Queue<int>();
        // Only ids 0 and 1 ever circulate, so _backgroundSprites needs at least two entries.
        _backgroundIds.Enqueue(0);
        _backgroundIds.Enqueue(1);
    }

    public override LeaderboardItemBase Init(string place, string userName, string score, bool myPlace = false)
    {
        _place.text = place;
        _userName.text = userName;
        _score.text = score;

        if(myPlace)
        {
            _background.sprite = _myBackgroundSprite;
        }
        else
        {
            // The player's own row does not advance the rotation. Example: three plain rows get
            // sprites 0, 1, 0.
            _background.sprite = _backgroundSprites[GetNextBackgroundId()];
        }

        return this;
    }

    private int GetNextBackgroundId()
    {
        // Moves the front id to the back, so successive calls return 0, 1, 0, 1 and so on.
        int id = _backgroundIds.Dequeue();
        _backgroundIds.Enqueue(id);
        return id;
    }
}
