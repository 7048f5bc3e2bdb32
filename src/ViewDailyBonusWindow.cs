using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily bonus popup. Initialize gives every day item in both layouts its reward by index. Each
/// enable picks the skin layout if any reward is a ship the player does not own, otherwise the
/// stars-only layout. Collecting saves the claim time, sends statistics, advances the profile's
/// step and animates the current day's item, then hides the window.
/// </summary>
public class ViewDailyBonusWindow : WindowViewBase
{
    #region Inspector fields

    [SerializeField] private Button _collectBtn;
    [SerializeField] private Button _collectWithAdsBtn;

    [SerializeField] private AudioClip _closeClip;

    [Space]
    [SerializeField] private ContentItems _contentStarsOnly;
    [SerializeField] private ContentItems _contentStarsWithSkin;

    [Space, SerializeField] private List<DailyBonusReward> _rewards;

    #endregion

    [Serializable]
    public class DailyBonusReward
    {
        public enum eDailyBonusRewardName
        {
            Stars = 1,
            Skin = 2,
        }

        /// <summary>
        /// Stars uses DefaultCount or AdsCount, and Skin uses SkinName.
        /// </summary>
        public eDailyBonusRewardName Reward = eDailyBonusRewardName.Stars;

        public int DefaultCount;
        public int AdsCount;

        public eShipName SkinName;
    }

    #region Fields

    private ContentItems _currContent;  

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();

        ActivateContent();
    }

    [Serializable]
    private class ContentItems
    {
        public GameObject Content;
        /// <summary>
        /// One item per day, matched to _rewards by the same index.
        /// </summary>
        public DailyBonusItem[] Items;
    }

    public override void Initialize()
    {
        StartHide(eWindowName.DailyBonus);

        _collectBtn.onClick.AddListener(Claim);
        _collectWithAdsBtn.onClick.AddListener(WatchAdsAndCollect);

        InitItems();
    }

    private void InitItems()
    {
        // Both layouts are filled, and each needs _rewards to have at least as many entries as it
        // has items.
        for (int i = 0; i < _contentStarsOnly.Items.Length; i++)
        {
            _contentStarsOnly.Items[i].Init(i, _rewards[i]);
        }

        for (int i = 0; i < _contentStarsWithSkin.Items.Length; i++)
        {
            _contentStarsWithSkin.Items[i].Init(i, _rewards[i]);
        }
    }

    private void ActivateContent()
    {
        // Re-enabled on every show, since CollectAndHide disables them.
        _collectBtn.interactable = true;
        _collectWithAdsBtn.interactable = true;

        // PlayerProfile.DailyBonusStep must be a valid index into _rewards. When today's reward is
        // an unowned skin, the ad button is hidden.
        if (_rewards[PlayerProfile.DailyBonusStep].Reward == DailyBonusReward.eDailyBonusRewardName.Skin &&
            !PlayerProfile.OpenShips.Contains(_rewards[PlayerProfile.DailyBonusStep].SkinName))
        {
            _collectWithAdsBtn.gameObject.SetActive(false);
        }
        else
        {
            _collectWithAdsBtn.gameObject.SetActive(true);
        }

        bool hasSkinInRewards = false;

        foreach (var reward in _rewards)
        {
            // Stops at the first unowned skin, since one is enough to choose the skin layout.
            if (reward.Reward == DailyBonusReward.eDailyBonusRewardName.Skin &&
                !PlayerProfile.OpenShips.Contains(reward.SkinName))
            {
                hasSkinInRewards = true;
                break;
            }
        }

        _contentStarsWithSkin.Content.SetActive(hasSkinInRewards);
        _contentStarsOnly.Content.SetActive(!hasSkinInRewards);

        if (hasSkinInRewards)
        {
            _currContent = _contentStarsWithSkin;
        }
        else
        {
            _currContent = _contentStarsOnly;
        }
    }

    private void WatchAdsAndCollect()
    {
        // Collection with ads happens only inside the rewarded ad's completion callback.
        AdsManager.ShowRewardedAd(() =>
        {
            CollectAndHide(true);
        });
    }

    private void Claim()
    {
        CollectAndHide(false);
    }

    private void CollectAndHide(bool withAds)
    {
        // Both buttons are disabled so clicks during the collect animation cannot claim again.
        _collectBtn.interactable = false;
        _collectWithAdsBtn.interactable = false;

        PlayerProfile.SaveTimeGrabDailyBonus(PlayerProfile.ServerTime);
        NetworkController.Instance.SendDailyBonusStatistics();

        // Post-increment: with step 2, item 2 animates and the step becomes 3 before the animation
        // ends; the window hides in the callback.
        _currContent.Items[PlayerProfile.DailyBonusStep++].Collect(withAds, () =>
        {
            Hide();
        });
    }

    private void Hide()
    {
        // Plays the close sound, then hides the window through the base class.
        AudioController.PlaySound(_closeClip, 0.05f);

        Hide(eWindowName.DailyBonus);
    }
}
