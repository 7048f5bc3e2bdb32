using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A daily bonus item that rewards stars and shows the plain amount on its label.
/// </summary>
public class DailyBonusStars : DailyBonusItem
{
    #region Inspector fields

    [SerializeField] private Image _starIcon;
    [SerializeField] private Text _starsText;

    #endregion

    public override void Init(int index, ViewDailyBonusWindow.DailyBonusReward reward)
    {
        base.Init(index, reward);

        // The label always shows DefaultCount, even though an ad collect can grant AdsCount.
        _starsText.text = reward.DefaultCount.ToString();
    }

    protected override void OnCollect(bool withAds)
    {
        base.OnCollect(withAds);
        // The count comes from AdsCount for an ad collect and from DefaultCount otherwise, and
        // goes to UIController's stars animation event.
        if (withAds)
        {
            UIController.PlayStarsAnim(_reward.AdsCount);
        }
        else
        {
            UIController.PlayStarsAnim(_reward.DefaultCount);
        }
    }
}
