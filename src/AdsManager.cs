using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Wraps the Google Mobile Ads rewarded and interstitial ads behind static calls. All state is
/// static, so ShowRewardedAd and the readiness checks work from anywhere, but only after this
/// component's InitAdMob has run.
/// </summary>
public class AdsManager : MonoBehaviour
{
    private const string _appodealAppKey = "YOUR_APPODEAL_APP_KEY";
    private const string _adMobAppId = "YOUR_ADMOB_APP_ID";
    private const string _adUnitRewardKey = "YOUR_ADMOB_REWARDED_UNIT_ID";
    private const string _adUnitInterstitialKey = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private const string _adUnitBannerKey = "YOUR_ADMOB_BANNER_UNIT_ID";

    private static RewardBasedVideoAd _adMobRewardedAd;
    private static InterstitialAd _adMobInterstitialAd;
    private static BannerView bannerView;

    /// <summary>
    /// Holds the reward callback of the last ShowRewardedAd. It is invoked once and cleared when
    /// the reward event fires; a closed ad without a reward leaves it until the next show replaces
    /// it, so an unearned reward is never granted.
    /// </summary>
    private static Action OnAdsFinished = null;

    /// <summary>
    /// These flags keep the handlers from being attached twice. The ad objects are static and can
    /// outlive this component, so a second AdsManager would otherwise double every event.
    /// </summary>
    private static bool rewardBasedEventHandlersSet = false;
    private static bool interstitialEventHandlersSet = false;
    private static bool bannerEventHandlersSet = false;

    private void Start()
    {
        // Ads start only after the player has seen the consent agreement; until then
        // initialisation waits for the profile to report the change.
        if (PlayerProfile.ShownAgreement)
        {
            InitAdMob();
        }
        else
        {
            PlayerProfile.OnShownAgreementChange += InitAdMob;
        }

        GetAdsId();
    }

    private void GetAdsId()
    {
        // The identifier is resent only when tracking is enabled and it differs from the one
        // already stored in the profile.
        Application.RequestAdvertisingIdentifierAsync(
           (string advertisingId, bool trackingEnabled, string error) => {
               if (trackingEnabled && !PlayerProfile.AdvertisingId.Equals(advertisingId))
               {
                   NetworkController.Instance.SendAdvertisingId(advertisingId, 3);
               }
               Debug.Log("=== advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
           }
       );
    }

    /// <summary>
    /// Rewarded video is requested now and again at the start of each game, so one is usually
    /// loaded by the time a reward is offered.
    /// </summary>
    private void InitAdMob()
    {
        MobileAds.Initialize(_adMobAppId);
        _adMobRewardedAd = RewardBasedVideoAd.Instance;
        SignInRewardCallbacks();
        TryLoadAdMobRewardedVideo();

        DefaultObject<IGameManager>.Value.OnGameBegin += TryLoadAdMobRewardedVideo;
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnGameBegin -= TryLoadAdMobRewardedVideo;
    }

    public static void ShowRewardedAd(Action callback)
    {
        // A show with no loaded ad counts as a failure, and the callback is never stored or
        // called.
        if (IsRewardedAdsReady())
        {
            Debug.Log("=== AdMob Rewarded Ads Play!");
            // The callback is set before Show, because the reward event can fire as soon as the
            // ad plays.
            OnAdsFinished = callback;
            PlayerProfile.RewardedAdsCountShown++;
            _adMobRewardedAd.Show();
        }
        else
        {
            PlayerProfile.RewardedAdsCountFailed++;
        }
    }

    public static void ShowInterstitialAd()
    {
        Debug.Log("=== Try AdMob Interstitial Ads Play! " + IsInterstitialAdsReady());
        if (IsInterstitialAdsReady())
        {
            Debug.Log("=== AdMob Interstitial Ads Play!");
            PlayerProfile.InterstitialAdsCountShown++;
            _adMobInterstitialAd.Show();
        }
        else
        {
            PlayerProfile.InterstitialAdsCountFailed++;
        }
    }

    public static bool IsRewardedAdsReady()
    {
        // Throws if called before InitAdMob has assigned the rewarded ad.
        return  _adMobRewardedAd.IsLoaded();
    }

    public static bool IsInterstitialAdsReady()
    {
        // A loaded interstitial still reports not ready once the player has removed ads, so no
        // interstitial is shown to them.
        return _adMobInterstitialAd.IsLoaded() && !PlayerProfile.RemoveAds;
    }

    private void SignInRewardCallbacks()
    {
        if (!rewardBasedEventHandlersSet)
        {
            // Called when an ad request has successfully loaded.
            _adMobRewardedAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            _adMobRewardedAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            _adMobRewardedAd.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            _adMobRewardedAd.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            _adMobRewardedAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            _adMobRewardedAd.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            _adMobRewardedAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            rewardBasedEventHandlersSet = true;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdMob Video SUCCESS Loaded");
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {        
        Debug.Log("AdMob Video Rewarded");
        // Clearing after the call means each reward runs its callback exactly once.
        if (OnAdsFinished != null)
        {
            OnAdsFinished();
            OnAdsFinished = null;
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdMob Left app");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Game audio is muted for the length of the ad and restored here, and the next video is
        // requested straight away.
        AudioListener.volume = 1;
        TryLoadAdMobRewardedVideo();
        Debug.Log("AdMob Video Closed");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        AudioListener.volume = 0;
        Debug.Log("AdMob Video Start");
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("AdMob Video Opened");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, System.EventArgs args)
    {
        PlayerProfile.RewardedAdsCountFailed++;
        Debug.Log("AdMob Video Failed to load");
    }

    /// <summary>
    /// Skips the request while an ad is already loaded, so repeated calls at each game start do not
    /// reload it.
    /// </summary>
    public static void TryLoadAdMobRewardedVideo()
    {
        if (!_adMobRewardedAd.IsLoaded())
        {

            // Without the player's consent the request carries the npa extra, which asks for
            // non-personalised ads.
            if (PlayerProfile.ApplyAgreement)
                _adMobRewardedAd.LoadAd(new AdRequest.Builder().Build(), _adUnitRewardKey);
            else
                _adMobRewardedAd.LoadAd(new AdRequest.Builder().AddExtra("npa", "1").Build(), _adUnitRewardKey);
        }
    }

    private void SignInInterstitialCallbacks()
    {
        if (!interstitialEventHandlersSet)
        {
            // Called when an ad request has successfully loaded.
            _adMobInterstitialAd.OnAdLoaded += HandleOnAdLoaded;
            // Called when an ad request failed to load.
            _adMobInterstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            // Called when an ad is shown.
            _adMobInterstitialAd.OnAdOpening += HandleOnAdOpened;
            // Called when the ad is closed.
            _adMobInterstitialAd.OnAdClosed += HandleOnAdClosed;
            // Called when the ad click caused the user to leave the application.
            _adMobInterstitialAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            interstitialEventHandlersSet = true;
        }
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        AudioListener.volume = 0;
        Debug.Log("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        AudioListener.volume = 1;
        TryLoadAdMobIntertitialVideo();
        Debug.Log("HandleAdClosed event received");
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLeavingApplication event received");
    }

    public static void TryLoadAdMobIntertitialVideo()
    {
        if (!_adMobInterstitialAd.IsLoaded())
        {
            // Same consent rule as the rewarded request: npa=1 unless the agreement was accepted.
            if (PlayerProfile.ApplyAgreement)
                _adMobInterstitialAd.LoadAd(new AdRequest.Builder().Build());
            else
                _adMobInterstitialAd.LoadAd(new AdRequest.Builder().AddExtra("npa", "1").Build());
        }
    }

    private void SignInBannerCallbacks()
    {
        if (!bannerEventHandlersSet)
        {
            // Called when an ad request has successfully loaded.
            bannerView.OnAdLoaded += HandleOnBannerAdLoaded;
            // Called when an ad request failed to load.
            bannerView.OnAdFailedToLoad += HandleOnBannerAdFailedToLoad;
            // Called when an ad is shown.
            bannerView.OnAdOpening += HandleOnBannerAdOpened;
            // Called when the ad is closed.
            bannerView.OnAdClosed += HandleOnBannerAdClosed;
            // Called when the ad click caused the user to leave the application.
            bannerView.OnAdLeavingApplication += HandleOnBannerAdLeavingApplication;

            bannerEventHandlersSet = true;
        }
    }

    public void HandleOnBannerAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received");
    }

    public void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnBannerAdOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleAdOpened event received");
    }

    public void HandleOnBannerAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleAdClosed event received");
    }

    public void HandleOnBannerAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLeavingApplication event received");
    }

    /// <summary>
    /// Unlike the other loaders this one does not check for an ad already being loaded, so every
    /// call sends a new request.
    /// </summary>
    public static void TryLoadAdMobBanner()
    {
        if (PlayerProfile.ApplyAgreement)
            bannerView.LoadAd(new AdRequest.Builder().Build());
        else
            bannerView.LoadAd(new AdRequest.Builder().AddExtra("npa", "1").Build());
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
        }
    }
}
