/*
 * Offers a reward of 200, or 400 after a rewarded ad. The double button is enabled only if an ad
 * is ready when the window is shown. Either path sends return-bonus statistics, plays the star
 * animation with the reward and hides the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewReturnBonusWindow : WindowViewBase {
    [SerializeField] private Button    _claimBtn;
    [SerializeField] private Button    _doubleBtn;
    [SerializeField] private AudioClip _closeClip;

    private const int REWARD     = 200;
    private const int ADS_REWARD = 400;

    protected override void OnEnable() {
        base.OnEnable();
        _doubleBtn.interactable = AdsManager.IsRewardedAdsReady();
    }

    public override void Initialize() {
        StartHide(eWindowName.ReturnBonus);
        _claimBtn.onClick .AddListener(Claim);
        _doubleBtn.onClick.AddListener(DoubleAndClaim);
    }

    private void DoubleAndClaim() {
        // The reward and hide happen only inside the ad callback, so the window stays open until
        // it runs.
        AdsManager.ShowRewardedAd(() => {
                           ClaimAndHide(ADS_REWARD);
                       });
    }

    private void Claim() {
        ClaimAndHide(REWARD);
    }

    private void ClaimAndHide(int reward) {
        NetworkController.Instance.SendReturnBonusStatistics();
        UIController.PlayStarsAnim(reward);
        Hide();
    }

    private void Hide() {
        AudioController.PlaySound(_closeClip);
        Hide(eWindowName.ReturnBonus);
    }
}
