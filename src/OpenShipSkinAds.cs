using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unlocks a ship through rewarded ads. The label shows the profile's watched-ads count against the
/// required count. Each completed ad raises that count and checks whether the ship can be opened.
/// </summary>
public class OpenShipSkinAds : OpenShipSkinBase
{
    protected override void OnInited()
    {
        EditLableCount();
        CheckButtonInteractable();

        _button.onClick.AddListener(WatchAds);

        // The label is redrawn whenever the profile reports a watched ad. The subscription is
        // removed in OnDestroy.
        PlayerProfile.OnWatchedAds += EditLableCount;
    }

    protected override void Start()
    {
        base.Start();

        CheckForOpenShip();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        PlayerProfile.OnWatchedAds -= EditLableCount;
    }

    private void EditLableCount()
    {
        // _count is a float, and N0 prints it with no decimals, e.g. "3/5".
        _lable.text = string.Format("{0:N0}/{1:N0}", PlayerProfile.WatchAdsCountForOpenShips, _count);
    }

    private void WatchAds()
    {
        AdsManager.ShowRewardedAd(() =>
        {
            // Runs only inside the ad's completion callback, so the count rises only when the ad
            // callback fires.
            ++PlayerProfile.WatchAdsCountForOpenShips;
            CheckForOpenShip();
        });
    }

    private void CheckButtonInteractable()
    {
        // Evaluated once, at init time.
        _button.interactable = AdsManager.IsRewardedAdsReady();
    }

    private void CheckForOpenShip()
    {
        if (PlayerProfile.WatchAdsCountForOpenShips >= _count)
        {
            PlayerProfile.OpenShip(_ship);
        }
    }
}
